/*
 * Reuses the EN 17037 SGA processing unchanged, only switching the regulation key to BREEAM so
 * targets and results go through the room's BREEAM entries.
 */
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.CBDM;
using DrasaVan.DataAccessLayer.Framework;

namespace DrasaVan.BusinessLayer.CBDM
{
    class SGABREEAMPostProcess : SGAEN17037PostProcess
    {
        public override Regulations Regulation
        {
            get
            {
                return Regulations.BREEAM;
            }
        }

        protected override CalculationType CalcType
        {
            get
            {
                return CalculationType.SGA;
            }
        }
    }
}

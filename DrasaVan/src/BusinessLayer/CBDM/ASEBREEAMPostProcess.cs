/*
 * Reuses the LEED ASE post-processing unchanged but reports the BREEAM regulation, so targets and
 * climate factors are read from the BREEAM slot.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace DrasaVan.BusinessLayer.CBDM
{
    internal class ASEBREEAMPostProcess : ASELEEDPostProcess
    {
        public override Regulations Regulation
        {
            get
            {
                return Helper.Regulations.BREEAM;
            }
        }

    }
}

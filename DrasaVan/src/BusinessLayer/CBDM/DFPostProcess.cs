/*
 * Base and factory for daylight-factor post-processing: GetInstance maps a regulation to one
 * subclass, and the caller then runs ProcessResult per room and group to turn raw grid values into
 * room results.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.DiagramType;
using MathNet.Numerics.Statistics;

namespace DrasaVan.BusinessLayer.CBDM
{
    public abstract class DFPostProcess
    {
        public abstract Helper.Regulations Regulation { get; }
        public abstract void ProcessResult(Room room, Helper.GROUPS gr, object options);

        /// <summary>
        /// Any regulation not listed falls back to BREEAM.
        /// </summary>
        public static DFPostProcess GetInstance(Helper.Regulations reg)
        {
            // Matched by equality only, so every regulation value not named here, including
            // variants of those named, falls back to BREEAM.
            if (reg == Helper.Regulations.EN17037)
                return new DFENPostProcess();
            else if (reg == Helper.Regulations.BS_EN17037)
                return new DFBSENPostProcess();
            else if (reg == Helper.Regulations.RightsOfLight)
            {
                return new DFROLPostProcess();
            }
            return new DFBREEAMPostProcess();
        }
    }
}

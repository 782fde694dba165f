/*
 * Glare post-processor that CBDMPostProcess.GetInstance returns for any regulation whenever the
 * calculation type is GLARE. Its per-step and room steps do nothing, so after
 * ProcessGridPointResults each sensor's Results is null.
 */
using BridaNex;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.DataAccessLayer.Framework;
using System;
using static BridaNex.Helper;

namespace DrasaVan.BusinessLayer.CBDM
{
    /// <summary>
    /// Placeholder: glare produces no per-point targets, and the index lookups throw.
    /// </summary>
    internal class GlareEN17037PostProcess : CBDMPostProcess
    {
        public override Regulations Regulation
        {
            get
            {
                // Returns the EN 15193 key because no separate glare regulation is defined here.
                return Regulations.EN17037;
            }
        }

        protected override CalculationType CalcType
        {
            get { return CalculationType.GLARE; }

        }
        public override void SetTragetsBy(Room room, int totalOccupiedHours)
        {
            // A single zero target, so anything reading Targets[0] sees 0.
            Targets = new double[1];
        }
        public override void UpdateAchievedTargets(double lux, ref double[] achievedTargets)
        {
        }

        /// <summary>
        /// Neither index mapping exists for glare, so both lookups throw NotSupportedException.
        /// </summary>
        public override int GetResultIndex(CBDMIndex field)
        {
            throw new NotSupportedException();
        }

        public override void SetAchievedTargets(System.Collections.Generic.Dictionary<CBDMIndex, double> results, ref double[] achievedTargets)
        {
            throw new NotSupportedException();
        }
        public override void ProcessResults(Room r, GROUPS group, object options)
        {
        }
    }
}

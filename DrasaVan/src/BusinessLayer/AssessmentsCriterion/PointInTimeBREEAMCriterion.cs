/*
 * Assessment criterion whose defaults set only the pass target, to 500, leaving other inherited
 * values unchanged.
 */
using System;

namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    public class PointInTimeBREEAMCriterion : AssessmentCriterion
    {
        public override void LoadDefaults()
        {
            PassTarget = 500;
        }
    }
}

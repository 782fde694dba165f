/*
 * Assessment criterion whose defaults are a pass target of 27, a ratio target of 0.8 and a pass
 * tolerance of 1.0.
 */
using BridaNex;
using System;

namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    public class VSCBRECriterion : AssessmentCriterion
    {
        public override void LoadDefaults()
        {
            PassTarget = 27;
            RatioTarget = 0.8;
            PassTolerance = 1.0;
        }
    }
}

/*
 * Assessment criterion that adds a serialised pass factor; LoadDefaults sets it to 0.01 with 0.8
 * pass and ratio targets and a 0.01 tolerance.
 */
using BridaNex;
using System;

namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    public class DDBRECriterion : AssessmentCriterion
    {
        [ProtoBuf.ProtoMember(1)]
        public double PassFactor;

        public override void LoadDefaults()
        {
            PassFactor = 0.01;
            PassTarget = 0.8;
            RatioTarget = 0.8;
            PassTolerance = 0.01;
        }
    }
}

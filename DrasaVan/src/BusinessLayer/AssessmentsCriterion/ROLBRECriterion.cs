/*
 * Assessment criterion adding a pass factor and a separate solid pass tolerance; defaults are 0.2,
 * a 0.5 pass target, 0.8 ratio target and 0.01 for both tolerances.
 */
using BridaNex;
using System;

namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    public class ROLBRECriterion : AssessmentCriterion
    {
        [ProtoBuf.ProtoMember(1)]
        public double PassFactor;

        [ProtoBuf.ProtoMember(2)]
        public double SolidPassTol;

        public override void LoadDefaults()
        {
            PassFactor = 0.2;
            PassTarget = 0.5;
            RatioTarget = 0.8;
            PassTolerance = 0.01;
            SolidPassTol = 0.01;
        }
    }
}

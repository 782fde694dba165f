/*
 * Supplies the default pass target, ratio target and pass tolerance for a protobuf-serializable
 * assessment criterion when LoadDefaults runs.
 */
using BridaNex;
using System;

namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    public class ADFBRECriterion : AssessmentCriterion
    {
        public override void LoadDefaults()
        {
            PassTarget = -1;
            RatioTarget = -1;
            PassTolerance = 0.01;
        }
    }
}

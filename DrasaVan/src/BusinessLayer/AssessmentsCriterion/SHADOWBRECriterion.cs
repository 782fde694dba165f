/*
 * Assessment criterion with a pass factor and a time window; LoadDefaults sets only the window,
 * 03:00 to 21:00 on one day, leaving the pass factor and inherited targets unchanged.
 */
using BridaNex;
using System;

namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    public class SHADOWBRECriterion : AssessmentCriterion
    {
        [ProtoBuf.ProtoMember(1)]
        public double PassFactor;

        [ProtoBuf.ProtoMember(2)]
        public DateTime CalcDateMin;

        [ProtoBuf.ProtoMember(3)]
        public DateTime CalcDateMax;

        public override void LoadDefaults()
        {
            CalcDateMin = new DateTime(2010, 3, 21, 3, 0, 0);
            CalcDateMax = new DateTime(2010, 3, 21, 21, 0, 0);
        }
    }
}

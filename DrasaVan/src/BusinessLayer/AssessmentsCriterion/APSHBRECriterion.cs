/*
 * Assessment criterion that adds an integer difference target; LoadDefaults fills it together with
 * the inherited pass, ratio and tolerance values.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using System;

namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    [ProtoBuf.ProtoInclude(142, typeof(WPSHBRECriterion))]
    public class APSHBRECriterion : AssessmentCriterion
    {
        [ProtoBuf.ProtoMember(1)]
        public int DifferenceTarget;

        public override void LoadDefaults()
        {
            PassTarget = 25;
            RatioTarget = 0.8;
            PassTolerance = 1.0;
            DifferenceTarget = 4;
        }
    }
}

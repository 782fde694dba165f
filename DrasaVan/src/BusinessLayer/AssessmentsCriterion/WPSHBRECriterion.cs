/*
 * Subclass of APSHBRECriterion with the same defaults except a pass target of 5; it overwrites all
 * four values without calling the base defaults.
 */
using BridaNex;
using System;

namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    public class WPSHBRECriterion : APSHBRECriterion
    {
        public override void LoadDefaults()
        {
            PassTarget = 5;
            RatioTarget = 0.8;
            PassTolerance = 1.0;
            DifferenceTarget = 4;
        }
    }
}

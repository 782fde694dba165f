/*
 * Assessment criterion with three minute thresholds and one calculation date; LoadDefaults sets
 * only these, leaving inherited pass, ratio and tolerance values as they were.
 */
using BridaNex;
using System;

namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    public class SEEN17037Criterion : AssessmentCriterion
    {
        /// <summary>
        /// The three thresholds rise in order: 90, 180 and 240 minutes by default.
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        public double TargetMinutesMin;

        [ProtoBuf.ProtoMember(2)]
        public double TargetMinutesMid;

        [ProtoBuf.ProtoMember(3)]
        public double TargetMinutesMax;

        [ProtoBuf.ProtoMember(4)]
        public DateTime CalcDate;

        public override void LoadDefaults()
        {
            TargetMinutesMin = 90;
            TargetMinutesMid = 180;
            TargetMinutesMax = 240;
            CalcDate = new DateTime(2019, 3, 21);
        }
    }
}

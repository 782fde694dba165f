/*
 * Assessment criterion with three graded horizontal-angle thresholds, three graded
 * outside-distance thresholds, a flag choosing the minimum-distance method, a major-obstruction
 * threshold and a target share of spaces.
 */
using BridaNex;
using System;

namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    public class ViewEN17037Criterion : AssessmentCriterion
    {
        [ProtoBuf.ProtoMember(1)]
        public double HzAngMin;

        [ProtoBuf.ProtoMember(2)]
        public double HzAngMid;

        [ProtoBuf.ProtoMember(3)]
        public double HzAngMax;

        [ProtoBuf.ProtoMember(4)]
        public double OutsideDistMin;

        [ProtoBuf.ProtoMember(5)]
        public double OutsideDistMid;

        [ProtoBuf.ProtoMember(6)]
        public double OutsideDistMax;

        [ProtoBuf.ProtoMember(7)]
        public bool OutsideDistMinMethod;

        /// <summary>
        /// Field initialisers give 0.1 and 0.95 even before LoadDefaults, which sets the same
        /// values again.
        /// </summary>
        [ProtoBuf.ProtoMember(8)]
        public double MajorObstructThreshold = 0.1; //10%

        [ProtoBuf.ProtoMember(9)]
        public double TargetPercentOfSpaces = 0.95; // 95%

        public override void LoadDefaults()
        {
            PassTarget = 0.75;
            TargetPercentOfSpaces = 0.95;
            HzAngMin = 14;
            HzAngMid = 28;
            HzAngMax = 54;
            OutsideDistMin = 6;
            OutsideDistMid = 20;
            OutsideDistMax = 50;
            OutsideDistMinMethod = true;
            MajorObstructThreshold = 0.1; //10%
            // Ratio target and pass tolerance are set to -1, while the pass target gets 0.75.
            RatioTarget = -1;
            PassTolerance = -1;
        }
    }
}

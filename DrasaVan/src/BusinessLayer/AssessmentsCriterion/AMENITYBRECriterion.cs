using System;

namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    public class AMENITYBRECriterion : AssessmentCriterion
    {
        [ProtoBuf.ProtoMember(1)]
        public double PassFactor;

        [ProtoBuf.ProtoMember(2)]
        public DateTime CalcDateMin;

        [ProtoBuf.ProtoMember(3)]
        public DateTime CalcDateMax;

        /// <summary>
        /// Amenity values are stored here so the amenity assessment reads them from this criterion.
        /// </summary>
        public override void LoadDefaults()
        {
            //Yes, these are the values for the Amenity, but for convenience we store them in the corresponding Assessment
            PassFactor = 120;
            PassTarget = 0.5;
            RatioTarget = 0.8;
            PassTolerance = 0.01;  
            // The calculation window runs from 3:00 to 21:00 on 21 March, an 18 hour span.
            CalcDateMin = new DateTime(2010, 3, 21, 3, 0, 0);
            CalcDateMax = new DateTime(2010, 3, 21, 21, 0, 0);
        }
    }
}

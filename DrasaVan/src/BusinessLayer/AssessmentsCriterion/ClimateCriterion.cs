/*
 * Defines the serializable criterion types for daylight and sunlight assessments. An abstract base
 * carries pass targets and a LoadDefaults hook. ClimateCriterion adds lux, hour, area and credit
 * targets keyed by a property type and a space type, plus a Criteria list of rows of the same
 * kind. Its lookup and room hooks do nothing or return null here, and subclasses such as
 * DIBREEAMCriterion override them. The static FixSelectedElements rewrites a list so that each
 * property/space pair ends with exactly one selected row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrasaVan.DataAccessLayer.Framework;
using ProtoBuf;
using System.Xml.Serialization;
using BridaNex;

namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    // XmlInclude lets XmlSerializer read and write these derived types through base-typed
    // references. Each ProtoInclude tag gives a subtype a field number in the base message, so the
    // tags must stay unique within this type and unchanged, or data serialized earlier no longer
    // matches.
    [Serializable]
    [XmlInclude(typeof(VSCBRECriterion))]
    [XmlInclude(typeof(APSHBRECriterion))]
    [XmlInclude(typeof(WPSHBRECriterion))]
    [XmlInclude(typeof(ADFBRECriterion))]
    [XmlInclude(typeof(ROLBRECriterion))]
    [XmlInclude(typeof(DDBRECriterion))]
    [XmlInclude(typeof(AMENITYBRECriterion))]
    [XmlInclude(typeof(SHADOWBRECriterion))]
    [XmlInclude(typeof(DFBREEAMCriterion))]
    [XmlInclude(typeof(DIBREEAMCriterion))]
    [XmlInclude(typeof(SDABS_EN17037Criterion))]
    [XmlInclude(typeof(SDAEFACriterion))]
    [XmlInclude(typeof(SDAEN17037Criterion))]
    [XmlInclude(typeof(SDALEEDCriterion))]
    [XmlInclude(typeof(SEEN17037Criterion))]
    [XmlInclude(typeof(ASELEEDCriterion))]
    [XmlInclude(typeof(ViewEN17037Criterion))]
    [XmlInclude(typeof(UDIEFACriterion))]
    [XmlInclude(typeof(PointInTimeBREEAMCriterion))]
    [XmlInclude(typeof(DFEN17037Criterion))]
    [XmlInclude(typeof(DFBS_EN17037Criterion))]
    [XmlInclude(typeof(SGAEN17037Criterion))]
    [XmlInclude(typeof(SGABS_EN17037Criterion))]
    [XmlInclude(typeof(PartOCriterion))]
    [ProtoContract(AsReferenceDefault = true)]
    [ProtoInclude(140, typeof(VSCBRECriterion))]
    [ProtoInclude(141, typeof(APSHBRECriterion))]
    [ProtoInclude(143, typeof(ADFBRECriterion))]
    [ProtoInclude(144, typeof(ROLBRECriterion))]
    [ProtoInclude(145, typeof(DDBRECriterion))]
    [ProtoInclude(146, typeof(AMENITYBRECriterion))]
    [ProtoInclude(149, typeof(SEEN17037Criterion))]
    [ProtoInclude(151, typeof(ViewEN17037Criterion))]
    [ProtoInclude(152, typeof(ClimateCriterion))]
    [ProtoInclude(153, typeof(PointInTimeBREEAMCriterion))]
    [ProtoInclude(155, typeof(SHADOWBRECriterion))]
    [ProtoInclude(157, typeof(PartOCriterion))]
    public abstract class AssessmentCriterion
    {
        /**************************************************
         * Variables
         *************************************************/
        [ProtoMember(1)]
        public double PassTarget { get; set; }
        [ProtoMember(2)]
        public double RatioTarget { get; set; }
        [ProtoMember(3)]
        public double PassTolerance { get; set; }
        /**************************************************
         * Functions
         *************************************************/
        ///<summary>
        ///Assign default values to variables
        ///</summary>
        public abstract void LoadDefaults();
    }

    /// <summary>
    /// protobuf-net writes each level of the hierarchy as its own nested message. That gives these
    /// ProtoInclude tags a number space separate from the base class's, and it lets the members
    /// below reuse numbers 1 to 3.
    /// </summary>
    [Serializable]
    [ProtoContract(AsReferenceDefault = true)]
    [ProtoInclude(150, typeof(ASELEEDCriterion))]
    [ProtoInclude(153, typeof(SDAEN17037Criterion))]
    [ProtoInclude(154, typeof(DIBREEAMCriterion))]
    [ProtoInclude(155, typeof(SDAEFACriterion))]
    [ProtoInclude(156, typeof(UDIEFACriterion))]
    [ProtoInclude(157, typeof(SDABS_EN17037Criterion))]
    [ProtoInclude(158, typeof(SDALEEDCriterion))]
    [ProtoInclude(159, typeof(UDIEFACriterion))]
    [ProtoInclude(160, typeof(SGAEN17037Criterion))]
    [ProtoInclude(161, typeof(SGABS_EN17037Criterion))]
    [ProtoInclude(162, typeof(DFBREEAMCriterion))]
    public class ClimateCriterion : AssessmentCriterion
    {
        /**************************************************
         * Variables
         *************************************************/
        [ProtoMember(1)]
        public double TargetLux { get; set; }
        [ProtoMember(2)]
        public double TargetHours { get; set; }
        [ProtoMember(3)]
        public double AreaToComply { get; set; }
        [ProtoMember(4)]
        public double CreditForAreaToComply { get; set; }
        [ProtoMember(5)]
        public string PropertyType { get; set; }
        [ProtoMember(6)]
        public string SpaceType { get; set; }
        [ProtoMember(7)]
        public bool IsSelected { get; set; }
        /// <summary>
        /// Child rows searched by the lookup overrides. DIBREEAMCriterion fills this only when it
        /// is null, so a list restored by deserialization is kept.
        /// </summary>
        [ProtoMember(8)]
        public List<ClimateCriterion> Criteria;

        /// <summary>
        /// DIBREEAMCriterion falls back to these two values when a requested property or space type
        /// has no row.
        /// </summary>
        public static readonly string DefaultPropertyType = "Other Building Types";
    	public static readonly string DefaultSpaceType = "Occupied Space";
        /**************************************************
      * Functions
      *************************************************/
        ///<summary>
        ///Assign default values to variables
        ///</summary>
        public override void LoadDefaults()
        {
        }

        ///<summary>
        ///Assign default values to a list of criteria
        ///</summary>
        protected virtual void LoadListDefaults()
        {
        }

        ///<summary>
        ///Obtain the required criterion from the list
        ///<para name="conditions">Contains values we will be using to search</para>
        ///</summary>
        public virtual ClimateCriterion GetCriterion(ClimateCriterion conditions)
        {
            // Base behaviour: there is no table, so callers get null unless a subclass overrides
            // this.
            return null;
        }

        ///<summary>
        ///Obtain the required criteria from the list
        ///<para name="conditions">Contains values we will be using to search</para>
        ///</summary>
        public virtual List<ClimateCriterion> GetCriteria(ClimateCriterion conditions)
        {
            // Base behaviour: null unless overridden.
            return null;
        }

        public virtual void SetRoomCriterion(Room room)
        {
        }

        /// <summary>
        /// Returns a new list, sorted by PropertyType then SpaceType, that holds the same objects.
        /// IsSelected is changed in place on those objects so that every pair group has exactly one
        /// selected row, and a group with exactly one selection is left alone. An empty list gives
        /// null, and a null list throws. OrderBy is stable, so a group with zero or several
        /// selections keeps its first row in input order, whether or not that row was selected.
        /// </summary>
        public static List<ClimateCriterion> FixSelectedElements(List<ClimateCriterion> criterions)
        {
            if (criterions.Count == 0)
            {
                return null;
            }

            //MAKE SURE ONLY ONE PROPERTY TYPE AND SPACE TYPE IS SELECTED
            var ordered = criterions.OrderBy(c => c.PropertyType).ThenBy(c => c.SpaceType).ToList();

            string currPropType = ordered[0].PropertyType;
            string currSpaceType = ordered[0].SpaceType;
            int totalSelected = 0;
            int startIndex = 0;
            int endIndex = 0;

            // When the pair changes, endIndex equals i, so rows startIndex to i−1 form the
            // finished group, which is fixed before counting restarts for the new pair.
            for (int i = 0; i < ordered.Count; i++)
            {
                if (ordered[i].PropertyType != currPropType || ordered[i].SpaceType != currSpaceType)
                {
                    if (totalSelected > 1)
                    {
                        // Every row of the group is cleared before its first row is set again,
                        // which leaves exactly one selected.
                        for (int j = startIndex; j < endIndex; j++)
                        {
                            ordered[j].IsSelected = false;
                        }

                        ordered[startIndex].IsSelected = true;
                    }
                    else if (totalSelected == 0)
                    {
                        ordered[startIndex].IsSelected = true;
                    }

                    //Change for next selection
                    totalSelected = 0;
                    startIndex = endIndex;
                    currPropType = ordered[i].PropertyType;
                    currSpaceType = ordered[i].SpaceType;
                }

                if (ordered[i].IsSelected)
                {
                    totalSelected++;
                }

                endIndex++;
            }

            // The last group never meets a pair change inside the loop, so it is fixed here.
            // Example: rows (A,X,on), (A,X,on), (A,Y,off) give the (A,X) group a count of 2 in the
            // loop and leave only its first row on; the (A,Y) group counts 0 here, so its row is
            // turned on.
            if (totalSelected > 1)
            {
                for (int j = startIndex; j < endIndex; j++)
                {
                    ordered[j].IsSelected = false;
                }

                ordered[startIndex].IsSelected = true;
            }
            else if (totalSelected == 0)
            {
                ordered[startIndex].IsSelected = true;
            }

            return ordered;
        }
    }
}

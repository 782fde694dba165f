/*
 * Holds the report settings in four private fields, protobuf members 1 to 4. Each field is exposed
 * by a plain property: a name per calculation type, the calculation types to report, a self-test
 * flag and the selected entities per calculation type. Fields start as empty collections and
 * false. The setters replace them wholesale, and null is accepted.
 */
using BridaNex;
using ProtoBuf;
using System.Collections.Generic;

namespace DrasaVan.DataAccessLayer.Framework
{
    [ProtoContract]
    public class ReportDetails
    {
        public Dictionary<Helper.CalculationType, string> GroupNames
        {
            get
            {
                return groupNames;
            }

            set
            {
                groupNames = value;
            }
        }

        public List<Helper.CalculationType> ReportItems
        {
            get
            {
                return reportItems;
            }

            set
            {
                reportItems = value;
            }
        }

        public bool SelfTest
        {
            get
            {
                return selfTest;
            }

            set
            {
                selfTest = value;
            }
        }

        /// <summary>
        /// Keyed by calculation type. Each value is the list of computable entities chosen for that
        /// type, and the list is shared by reference with whoever set or read it.
        /// </summary>
        public Dictionary<Helper.CalculationType, List<ComputableEntity>> SelectedCalcEntitiesDict
        {
            get
            {
                return selectedCalcEntitiesDict;
            }

            set
            {
                selectedCalcEntitiesDict = value;
            }
        }

        [ProtoMember(1)]
        private Dictionary<Helper.CalculationType, string> groupNames = new Dictionary<Helper.CalculationType, string>();
        [ProtoMember(2)]
        private List<Helper.CalculationType> reportItems = new List<Helper.CalculationType>();
        [ProtoMember(3)]
        private bool selfTest = false;
        [ProtoMember(4)]
        private Dictionary<Helper.CalculationType, List<ComputableEntity>> selectedCalcEntitiesDict = new Dictionary<Helper.CalculationType, List<ComputableEntity>>();  //select and calc entities info
    }

}

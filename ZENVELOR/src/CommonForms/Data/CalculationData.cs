/*
 * Protobuf-serializable data describing saved calculation work. CalculationData holds the selected
 * tabs and a list of tasks. Each TaskData names a calculation type, regulation, group and the
 * rooms, windows or amenities it covers. ReportScript groups tasks with a SelfTest flag.
 */
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer.Framework;
using ProtoBuf;
using System.Collections.Generic;

namespace ZENVELOR.CommonForms.Data
{
    [ProtoContract]
    [System.Serializable()]
    public class CalculationData
    {
        /// <summary>
        /// ProtoMember numbers are the field keys in the serialized data. Renumbering or reusing
        /// them stops data that is already stored from reading back correctly.
        /// </summary>
        [ProtoMember(1)]
        public int SelectedTab { get; set; }

        [ProtoMember(2)]
        public int SelectedRegulationTab { get; set; }

        [ProtoMember(3)]
        public List<TaskData> Tasks { get; set; }
    }

    [ProtoContract]
    [System.Serializable()]
    public class TaskData
    {
        [ProtoMember(1)]
        public CalculationType Calculation { get; set; }

        [ProtoMember(2)]
        public Regulations Regulation { get; set; }

        [ProtoMember(3)]
        public string Group { get; set; }

        [ProtoMember(4)]
        public List<Room> SelectedRooms { get; set; }

        [ProtoMember(5)]
        public List<Window> SelectedWindows { get; set; }

        [ProtoMember(6)]
        public List<Amenity> SelectedAmenities { get; set; }

        [ProtoMember(7)]
        public bool IsSupportedForReport { get; set; }

        /// <summary>
        /// Records which kind of entity the selection lists refer to.
        /// </summary>
        [ProtoMember(8)]
        public EntityType SelectionEntityType { get; set; }
    }

    [ProtoContract]
    [System.Serializable()]
    public class ReportScript
    {
        /// <summary>
        /// Keys 1 and 2 are numbered within this class, independently of CalculationData's keys.
        /// </summary>
        [ProtoMember(1)]

        public bool SelfTest { get; set; }

        [ProtoMember(2)]
        public List<TaskData> Tasks { get; set; }
    }
}

/*
 * Holds one library material as plain data that both the DataContract serializer and protobuf-net
 * can write, with matching member order numbers for the first five members.
 */
using System;
using System.Runtime.Serialization;
using BridaNex;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework.Materials
{
    /// <summary>
    /// A material of the library: its id, name, group and type, and the material written as
    /// text (Material.ToString(), read back by MaterialHelper.Parse).
    /// </summary>
    [Serializable]
    [DataContract]
    [ProtoContract]
    public class MaterialDetails
    {
        [DataMember(Order = 1)]
        [ProtoMember(1)]
        public int ID { get; set; }

        [DataMember(Order = 2)]
        [ProtoMember(2)]
        public string Name { get; set; }

        [DataMember(Order = 3)]
        [ProtoMember(3)]
        public Helper.Material_Types Type { get; set; }

        [DataMember(Order = 4)]
        [ProtoMember(4)]
        public string MaterialString { get; set; }

        [DataMember(Order = 5)]
        [ProtoMember(5)]
        public string Group { get; set; }

        /// <summary>
        /// IsWindow and Material carry only protobuf members, so DataContract serialization leaves
        /// both out.
        /// </summary>
        [ProtoMember(6)]
        public bool IsWindow { get; set; }

        [ProtoMember(7)]
        public Material Material { get; set; }

        public MaterialDetails() { }

        /// <summary>
        /// Leaves ID at zero, IsWindow false and Material null, and does not parse materialString
        /// into Material.
        /// </summary>
        public MaterialDetails(string name, Helper.Material_Types type, string materialString, string group)
        {
            Name = name;
            Type = type;
            MaterialString = materialString;
            Group = group;
        }
    }
}

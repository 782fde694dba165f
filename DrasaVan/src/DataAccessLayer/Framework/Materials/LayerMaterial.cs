using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework.Materials
{
    /// <summary>
    /// One entry of the layer-material map: a drawing layer (or material name) and the id of its
    /// material in the library. LayerID starts at -1, meaning not yet assigned by the map.
    /// </summary>
    [Serializable]
    [DataContract]
    [ProtoContract]
    public class LayerMaterial
    {
        [DataMember(Order = 1)]
        [ProtoMember(1)]
        public string Layername { get; set; }

        [DataMember(Order = 2)]
        [ProtoMember(2)]
        public int MaterialID { get; set; }

        [DataMember(Order = 3)]
        [ProtoMember(3)]
        public int LayerID { get; set; } = -1;

        /// <summary>True when the user chose the material, false when it came from a layer colour.</summary>
        [DataMember(Order = 4)]
        [ProtoMember(4)]
        public bool IsUserdefined { get; set; }

        [DataMember(Order = 5)]
        [ProtoMember(5)]
        public string Category { get; set; }

        /// <summary>Space separated names of the groups whose geometry uses this layer.</summary>
        [DataMember(Order = 6)]
        [ProtoMember(6)]
        public string GroupNames { get; set; }

        public LayerMaterial() { }

        public LayerMaterial(string layername, int materialId, bool isUserdefined = false)
        {
            Layername = layername;
            MaterialID = materialId;
            IsUserdefined = isUserdefined;
        }
    }
}

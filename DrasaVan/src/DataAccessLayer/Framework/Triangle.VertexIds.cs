/*
 * A value type naming a triangle by three long vertex ids, serialized either as ProtoBuf members 1
 * to 3 or through the SerializationInfo methods below.
 */
using System;
using BridaNex;
using System.Runtime.Serialization;

namespace DrasaVan.DataAccessLayer.Framework
{
    [Serializable, ProtoBuf.ProtoContract]
    public struct Triangle
    {
        [ProtoBuf.ProtoMember(1)]
        public long A;
        [ProtoBuf.ProtoMember(2)]
        public long B;
        [ProtoBuf.ProtoMember(3)]
        public long C;

        public Triangle(long p0, long p1, long p2)
            : this()
        {
            A = p0;
            B = p1;
            C = p2;
        }

        /// <summary>
        /// Also writes a FileVer entry from Helper.GetFileVersion. The constructor below does not
        /// read it and restores only A, B and C.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("FileVer", Helper.GetFileVersion());
            info.AddValue("A", A);
            info.AddValue("B", B);
            info.AddValue("C", C);
        }

        public Triangle(SerializationInfo info, StreamingContext context) : this()
        {
            A = (long)info.GetValue("A", typeof(long));
            B = (long)info.GetValue("B", typeof(long));
            C = (long)info.GetValue("C", typeof(long));
        }
    }
}

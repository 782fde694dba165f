/*
 * Wraps a generic dictionary, a double array, a list of Face and a list of ID, each in a small
 * class whose one field is protobuf member 1, so the collection can be serialized as a message of
 * its own. Each class has a parameterless constructor, which leaves the field null, and one that
 * stores the caller's collection by reference without copying it.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace DrasaVan.DataAccessLayer.Framework
{
    [Serializable]
    [ProtoContract]
    public class DictionaryWrapper<TKey, TValue>
    {
        [ProtoMember(1)] public Dictionary<TKey, TValue> Dictionary;

        public DictionaryWrapper()
        {
        }

        public DictionaryWrapper(Dictionary<TKey, TValue> dic)
        {
            this.Dictionary = dic;
        }

        /// <summary>
        /// Forwards to the wrapped dictionary. Reading a missing key throws, and writing adds or
        /// overwrites. Both fail if Dictionary was never set.
        /// </summary>
        public TValue this[TKey key]
        {
            get { return Dictionary[key]; }
            set { Dictionary[key] = value; }
        }
    }

    [Serializable]
    [ProtoContract]
    public class DoubleArrayWrapper
    {
        [ProtoMember(1)] public double[] Result;

        public DoubleArrayWrapper()
        {
        }

        public DoubleArrayWrapper(double[] ar)
        {
            this.Result = ar;
        }
    }

    [Serializable]
    [ProtoContract]
    public class ContourFacesWrapper
    {
        [ProtoMember(1)] public List<Face> Faces;

        public ContourFacesWrapper()
        {
        }

        public ContourFacesWrapper(List<Face> faces)
        {
            this.Faces = faces;
        }
    }


    [Serializable]
    [ProtoContract]
    public class ContourIdsWrapper
    {
        [ProtoMember(1)] public List<ID> Ids;

        public ContourIdsWrapper()
        {
        }

        public ContourIdsWrapper(List<ID> ids)
        {
            this.Ids = ids;
        }
    }
}

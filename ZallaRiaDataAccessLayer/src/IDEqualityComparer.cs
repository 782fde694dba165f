using System.Collections.Generic;
using DrasaVan.DataAccessLayer.Framework;

namespace ZallaRia.DataAccessLayer
{
    /// <summary>
    /// Two ids are the same when both their element id and their face handle match.
    /// </summary>
    public class IDEqualityComparer : IEqualityComparer<ID>
    {
        public bool Equals(ID id1, ID id2)
        {
            if (id1 == null || id2 == null)
                return id1 == id2;
            return id1.SerializableId == id2.SerializableId && id1.HandleId == id2.HandleId;
        }

        public int GetHashCode(ID obj)
        {
            return obj == null ? 0 : obj.SerializableId.GetHashCode() * 31 + (obj.HandleId ?? "").GetHashCode();
        }
    }
}

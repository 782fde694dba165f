using System;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework
{
    /// <summary>
    ///     Building class
    /// </summary>
    public class Building : Entity, IComparable
    {
        /// <summary>
        ///     Gets or Sets the ID
        /// </summary>
        public ID[] Ids { get; set; }

        /// <summary>
        ///     Gets or Sets UniqueID
        /// </summary>
        public string UniqueId { get; set; }

        /// <summary>
        ///     Creates an instance of the Building
        /// </summary>
        /// <param name="name"></param>
        public Building(string name, ID[] ids)
        {
            this.UniqueId = name;
            Ids = ids;
        }

        public Building()
        {}

        #region --Interface Methods--

        /// <summary>
        /// Null or non-Building objects sort first. Because the argument is compared with this, the
        /// order is descending by UniqueId.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            if (obj == null) return -1;

            var building = obj as Building;
            if (building == null) return -1;

            return building.UniqueId.CompareTo(this.UniqueId);
        }

        #endregion
    }
}

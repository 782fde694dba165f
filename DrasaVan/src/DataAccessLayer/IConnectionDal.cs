namespace DrasaVan.DataAccessLayer
{
    /// <summary>
    /// Contract for the open drawing database connection; callers pass it into other DAL methods so
    /// several operations share one transaction.
    /// </summary>
    public interface IConnectionDal
    {
        // The LayerTrasaction object in context.
        object CurrentTransaction { get; set; }

        OpenState ReadMode { get; set; }

        /// <summary>
        /// Pair each call with CommitTransaction, or end it with Dispose.
        /// </summary>
        void StartTransaction();

        void CommitTransaction();

        // To close a transaction and reset the reference counter
        void Dispose(bool resetReferenceCounter = false);

        // Get an object from the database.
        object GetObject(Framework.ID id, OpenState openMode);

        object GetObject(Framework.ID id, OpenState openMode, bool openErased, bool openOnLockedLayer);

        // Add an entity to the database.
        void InsertObject(object entity);
    }
}

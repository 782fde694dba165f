/*
 * Shares one Revit Transaction across nested calls by keeping a static nesting count.
 * StartTransaction creates and starts a transaction only on the first call; CommitTransaction
 * commits only at depth one or less, then resets the count; Dispose lowers the count and frees the
 * transaction at the outermost level or on reset. The counts are static, so all instances share
 * them.
 */
using System;
using Autodesk.Revit.DB;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using MBSIdentifiable = DrasaVan.DataAccessLayer.Framework.ID;

namespace ZallaRia.DataAccessLayer
{
    class RevitTransactionDal
        : RevitBaseDal, IConnectionDal
    {
        //Contain number to ensure unique transaction names
        private static int nameCounter = 0;
        /// <summary>
        /// Nesting depth shared by every instance; 0 means no transaction has been started.
        /// </summary>
        private static int openTransactions;
        private Transaction transaction;

        public object CurrentTransaction
        {
            get
            {
                return transaction;
            }
            set
            {
                transaction = value as Transaction;
            }
        }

        public OpenState ReadMode { get; set; }

        public void CommitTransaction()
        {
            // Nested levels skip the commit; with a count of 2 this returns without touching the
            // transaction.
            if (openTransactions > 1)
                return;
            try
            {
                if (transaction.Commit() != TransactionStatus.Committed)
                    throw new System.Exception("Cannot commit transaction");
            }
            catch (Exception ex)
            {
                base.HandleException(ex, false, OperationMode.Development);
            }
            finally
            {
                // Runs even after a failed commit, so the next StartTransaction builds a fresh
                // transaction.
                openTransactions = 0;
            }
        }

        public void Dispose(bool resetReferenceCounter = false)
        {
            // With a count of 2 and no reset, the transaction stays alive and the count drops to
            // 1.
            if (transaction != null && (resetReferenceCounter || openTransactions <= 1))
                transaction.Dispose();
            if (resetReferenceCounter)
                openTransactions = 0;
            else if (openTransactions > 0)
                openTransactions--;
        }

        public object GetObject(MBSIdentifiable id, OpenState openMode)
        {
            throw new NotImplementedException();
        }

        public object GetObject(MBSIdentifiable id, OpenState openMode, bool openErased, bool openOnLockedLayer)
        {
            throw new NotImplementedException();
        }

        public void InsertObject(object entity)
        {
            throw new NotImplementedException();
        }

        public void StartTransaction()
        {
            try
            {
                // Post-increment: only a call that finds the count at 0 goes on; later calls just
                // deepen the nesting.
                if (openTransactions++ > 0)
                    return;
                if (transaction != null)
                {
                    transaction.Dispose();
                    transaction = null;
                }
                // The counter keeps names distinct, such as tr0 then tr1.
                transaction = new Transaction(document, "tr" + nameCounter++.ToString());
                if (transaction.Start() != TransactionStatus.Started)
                    throw new System.Exception("Cannot start transaction");
            }
            catch (Exception ex)
            {
                // Clearing the count lets a later call retry from scratch.
                openTransactions = 0;
                throw ex;
            }
        }
    }
}

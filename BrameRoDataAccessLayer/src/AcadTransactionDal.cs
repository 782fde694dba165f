using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;

#if BricsCad
using Teigha.DatabaseServices;
#else
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
#endif
using System;

namespace BrameRo.DataAccessLayer
{

    internal class AcadTransactionDal : AcadBaseDal, IConnectionDal
    {
        private Transaction acTrans;
        private OpenState transactionMode;

        /// <inheritdoc/>
        public object CurrentTransaction { get => acTrans; set => acTrans = value as Transaction; }


        /// <inheritdoc/>
        public OpenState ReadMode { get => transactionMode; set => transactionMode = value; }

        /// <inheritdoc/>
        public void StartTransaction()
        {
            try
            {
                if (acTrans != null)
                {
                    if (!acTrans.IsDisposed) acTrans.Dispose();
                    acTrans = null;
                }
#if BricsCad
                acTrans = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction();
#else
                acTrans = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction();
#endif
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <inheritdoc/>
        public void CommitTransaction()
        {
            if (acTrans == null || acTrans.IsDisposed) return;
            try
            {
                acTrans.Commit();
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <inheritdoc/>
        public void Dispose(bool resetReferenceCounter = false)
        {
            if (acTrans != null)
                try
                {
                    acTrans.Dispose();
                    acTrans = null;
                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
        }

        /// <inheritdoc/>
        public object GetObject(ID id, OpenState openMode)
        {
            if (acTrans == null || acTrans.IsDisposed || id == null || id.SessionId == null) return null;
            return acTrans.GetObject((ObjectId)id.SessionId, (OpenMode)openMode);
        }
        /// <inheritdoc/>
        public object GetObject(ID id, OpenState openMode, bool openErased, bool openOnLockedLayer)
        {
            if (acTrans == null || acTrans.IsDisposed || id == null || id.SessionId == null) return null;
            return acTrans.GetObject((ObjectId)id.SessionId, (OpenMode)openMode, openErased, openOnLockedLayer);
        }
        /// <inheritdoc/>
        public void InsertObject(object ent)
        {
            DBObject obj = ent as DBObject;
            if (ent == null) return;
            acTrans.AddNewlyCreatedDBObject(obj, true);
        }
    }
}

/*
 * Cleans up imported window objects in the current drawing. AdjustWindows opens each given ID: a
 * solid with alpha transparency is erased and any other solid is tagged with xdata, while a block
 * reference has the transparent members of its definition erased and is then tagged itself. All
 * edits run under one document lock and one transaction. An exception anywhere is rethrown before
 * Commit, so the whole batch is rolled back.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using DrasaVan.DataAccessLayer;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace BrameRo.DataAccessLayer
{
    internal class AcadImportEntityDal : AcadBaseDal, IImportEntity
    {
        #region IImportEntity Members

        public void AdjustWindows(List<ID> ids)
        {
            try
            {
                using (DocumentLock documentLocker = acCurDoc.LockDocument())
                {
                    using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                    {
                        foreach (var id in ids)
                        {
                            // SessionId must hold an ObjectId. The trailing true also opens erased
                            // objects, and types other than BlockReference and Solid3d are left
                            // untouched.
                            DBObject dbObj = trans.GetObject((ObjectId)id.SessionId, OpenMode.ForWrite, false, true);

                            if (dbObj is BlockReference)
                            {
                                AdjustGlazingBlock(dbObj as BlockReference, trans);
                            }
                            else if (dbObj is Solid3d)
                            {
                                AdjustGlazingSolid(dbObj as Solid3d, trans);
                            }
                        }
                        trans.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
        #region Functions
        private void AdjustGlazingSolid(Solid3d solid, Transaction transaction)
        {            
            // opacity is 1 - Alpha/255 for alpha transparency and 0 otherwise. Alpha 255 gives 0,
            // so the solid is tagged; Alpha 153 gives 0.4, so it is erased.
            double opacity = (solid.Transparency.IsInvalid || !solid.Transparency.IsByAlpha) ? 0 : 1 - solid.Transparency.Alpha / 255.0;

            if (solid != null && opacity > 0)
            {
                solid.Erase(); return;
            }

            CreateXData(solid);
        }

        private void AdjustGlazingBlock(BlockReference br, Transaction transaction)
        {
            BlockTableRecord btr = transaction.GetObject(br.BlockTableRecord, OpenMode.ForWrite, false, true) as BlockTableRecord;
            if (btr == null)
                return;

            // The members erased here belong to the block definition, so they vanish from every
            // reference to it, not only from br.
            foreach (var id in btr)
            {
                Entity ent = id.GetObject(OpenMode.ForWrite, false, true) as Entity;
                double opacity = (ent.Transparency.IsInvalid || !ent.Transparency.IsByAlpha) ? 0 : 1 - ent.Transparency.Alpha / 255.0;
                if (ent != null && opacity > 0)
                {
                    ent.Erase();
                }
            }
            CreateXData(br);

            // Each reference reported for the edited definition is flagged as graphically modified
            // so the erased members stop showing.
            foreach (var id in btr.GetBlockReferenceIds(false, true))
            {
                (transaction.GetObject(id, OpenMode.ForWrite, false, true) as BlockReference).RecordGraphicsModified(true);
            }       
        }


        /// <summary>
        /// Overwrites any existing xdata on the entity with the BRIROLIA tag.
        /// </summary>
        private void CreateXData(Entity ent)
        {
            // The application name must come first in an xdata buffer, and it must be registered
            // in the drawing's RegAppTable for the assignment to be accepted.
            using(ResultBuffer rb = new ResultBuffer())
            {
                rb.Add(new TypedValue((int)(DxfCode.ExtendedDataRegAppName), "BRIROLIA"));
                rb.Add(new TypedValue((int)(DxfCode.ExtendedDataAsciiString), "Revit-WINDOW"));
                ent.XData = rb;
            }       
        }
        #endregion
        
    }
}

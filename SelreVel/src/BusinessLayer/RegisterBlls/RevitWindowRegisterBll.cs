/*
 * Handles windows in the register. Add inserts a window and labels it on success. Delete removes
 * the label, the solids and selected calculation-point entities before the record. Update refuses
 * a changed reference that already exists.
 */
using BridaNex;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;

namespace SelreVel.BusinessLayer.RegisterBlls
{
    class RevitWindowRegisterBll : WindowRegisterBll
    {
        public override bool Add(Window w, bool addLabel, IConnectionDal conn = null)
        {
            bool status = winDal.Insert(w, conn);
            if (status && addLabel)
                txtBll.AddWindowLabel(w, false, conn);
            return status;
        }

        public override bool Delete(Window w, bool keeppropertiesOnLayer, IConnectionDal conn = null)
        {
            if (w == null)
                return false;

            txtBll.DeleteLabel(w, conn);
            solidBll.DeleteAllSolids(w, conn);
            if (w.CalcPointId.HasElement())
            {
                //delete the existing calculation points before going on
                foreach (var cal in w.CalcPointId)
                    if (cal.Key == "VSC" || cal.Key == "APSH" || cal.Key == "ADF" || cal.Key.ToUpper().EndsWith("CALCULATION POINTS"))
                        DeleteEntity(cal.Value, conn);
            }
            // The result reflects only the record delete, not the label, solid or entity removals
            // above.
            return winDal.Delete(w, conn);
        }

        public override void Update(Window w, string oldUniqueId, bool addLabel, IConnectionDal conn = null)
        {
            //in case it is not same as old
            if (w.IsUniqueIdNotSameAs(oldUniqueId))
            {
                //check if exists
                if (GetNamesBy(w.BuildingName, w.FloorName, w.Name).Count > 0)
                    throw new Exception(string.Format("Window reference is reserved :{0}\nTry another combination.", w.UniqueId));
            }
            winDal.Update(w, conn);
        }
    }
}

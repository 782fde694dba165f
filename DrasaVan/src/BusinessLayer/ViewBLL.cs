/*
 * Passes plan-view requests for instances and levels straight through to an IPlanViewDal, which is
 * created lazily from DataLayerFactory under the key "PlanView" on first use and reused after
 * that.
 */
using System.Collections.Generic;
using DrasaVan.DataAccessLayer;

namespace DrasaVan.BusinessLayer
{
    public class ViewBll
    {
        private IPlanViewDal planViewDal;

        protected IPlanViewDal PlanViewDal
        {
            get
            {
                if (this.planViewDal == null)
                {
                    // The as cast gives null if the factory returns something that is not an
                    // IPlanViewDal; the field then stays null, and the factory is called again on
                    // the next access.
                    this.planViewDal = DataLayerFactory.CreateDalInstance("PlanView") as IPlanViewDal;
                }
                return planViewDal;
            }
        }

        public void Insert(List<string> instanceIds, List<string> levelIds)
        {
            PlanViewDal.Insert(instanceIds,levelIds);
        }

        public List<string> GetLevelIdsForInstance(string instanceId)
        {
            return PlanViewDal.GetLevelIdsForInstance(instanceId);
        }

        public string GetPlanViewNameForInstance(string instanceId,double elevationInFeet)
        {
            // The elevation is passed on unchanged, so callers must supply it in feet.
            return PlanViewDal.GetPlanViewNameForInstance(instanceId, elevationInFeet);
        }

        public string GetPlanViewIdForInstance(string instanceId, double elevationInFeet)
        {
            return PlanViewDal.GetPlanViewIdForInstance(instanceId, elevationInFeet);
        }
    }
}

/*
 * Declares storage that links plan view instance IDs to level IDs, all as strings; the name and ID
 * lookups per instance also take an elevation in feet.
 */
using System.Collections.Generic;

namespace DrasaVan.DataAccessLayer
{
    public interface IPlanViewDal
    {
        void Insert(List<string> instanceIds, List<string> levelIds);

        Dictionary<string, List<string>> GetAllPlanViewInstances();

        List<string> GetLevelIdsForInstance(string instanceId);

        string GetPlanViewNameForInstance(string instanceId, double elevationInFeet);

        string GetPlanViewIdForInstance(string instanceId, double elevationInFeet);

        void Delete(string instanceId);
    }
}

/*
 * Sets a standard-plot diagram and returns 0 whatever the selection mode, so no rooms or windows
 * are gathered; a failure is logged and also gives 0. The regulation is fixed at LEED.
 */
using System.Collections.Generic;

using BridaNex;
using static BridaNex.Helper;

using DrasaVan.BusinessLayer.Settings;

namespace ZENVELOR.GetEntity
{
	class GetSolar : GetEntityBase
	{
		public override Regulations GetRegulation()
		{
			return Regulations.LEED;
		}
        protected override int PrepareEntity(SelectionMode selectMode, string groupName, DrasaVan.DataAccessLayer.Framework.ServiceDetails serviceDetails)
        {
            try
            {
                serviceDetails.DiagramTypes = new List<Diagram_Type>() {Diagram_Type.Standard_Plot};
                return 0;
            }
            catch (System.Exception e1)
            {
                Logger.Log(e1);
                return 0;
            }
        }
	}
}

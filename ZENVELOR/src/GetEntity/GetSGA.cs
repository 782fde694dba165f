/*
 * Glare variant of GetSDA. The regulation is limited to LEED or AllCode, with every other value
 * giving LEED. The glare view divisions per point are copied from the project settings before the
 * inherited room preparation runs.
 */
using static BridaNex.Helper;

using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;

namespace ZENVELOR.GetEntity
{
	class GetSGA : GetSDA
	{
		public override Regulations GetRegulation()
		{
			Regulations regulation = ProjectDetails.Instance.ClimateDaylighting.Regulation;
			switch (regulation)
			{
				case Regulations.LEED:
				case Regulations.AllCode:
					return regulation;
				case Regulations.BcaSpotDaylight:
				case Regulations.BcaAndLeedSpotDaylight:
				case Regulations.Unknown:
				default:
					return Regulations.LEED;
			}
		}
		protected override int PrepareEntity(SelectionMode selectMode, string groupName, ServiceDetails serviceDetails)
		{
			// Set before the base call, so it is set even when the selection is None.
			serviceDetails.GlareViewDivs = ProjectDetails.Instance.ClimateDaylighting.GlareViewsPerPoint;
			return base.PrepareEntity(selectMode, groupName, serviceDetails);
		}
	}
}

/*
 * Holds PSH results together with an annual loss and text naming the criterion that passed.
 */
using DrasaVan.BusinessLayer.Settings;
using System;

namespace DrasaVan.BusinessLayer.Results
{
	public class PSHResultDetails : ResultDetails
	{
		public double AnnualLoss;
		public string PassingCriteria;

		/// <summary>
		/// The checks run in order: proposed, then ratio, then loss. The first one met sets
		/// PassOrFail to 1 and text such as "X Pr &gt;= 5". If none is met, the result is 0 with
		/// empty text.
		/// </summary>
		public void SetPassOrFailAndPassCriteria(string pshType, double passTarget, double ratioTarget, double annualLossTarget)
		{
			PassOrFail = 1;
			if (Proposed >= passTarget)
			{
				PassingCriteria = String.Format("{0} Pr >= {1}", pshType, passTarget);
				return;
			}
			if (Ratio >= ratioTarget)
			{
				PassingCriteria = String.Format("{0} Ratio >= {1}", pshType, ratioTarget);
				return;
			}
			if (AnnualLoss <= annualLossTarget)
			{
				PassingCriteria = String.Format("{0} Loss <= {1}", pshType, annualLossTarget);
				return;
			}
			PassOrFail = 0;
			PassingCriteria = string.Empty;
		}
	}

}

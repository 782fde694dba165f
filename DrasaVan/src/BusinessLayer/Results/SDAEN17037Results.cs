/*
 * Builds sDA results for rooms under EN17037. GetResults reads the room's climate factors and lit
 * areas and compares the lit-area fractions against a criterion chosen by space type and level. It
 * returns a filled SDAEN17037ResultDetails. The label and colouring methods each call GetResults
 * afresh, so every label or colour recomputes the room's result. The criterion tree is fetched
 * once, in the constructor.
 */
using BridaNex;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;

namespace DrasaVan.BusinessLayer.Results
{
	/// <summary>
	/// Results for the sDA calculation (300 lux target, 100 lux minimum, half of occupied hours)
	/// under the EN17037 regulation.
	/// </summary>
	internal class SDAEN17037Results : SDAResults, ISolidResults
	{
		private SDAEN17037Criterion criterion;

		public override Helper.Regulations Regulation => Helper.Regulations.EN17037;

		public override AssessmentCriterion Criterion => ProjectDetails.Instance.GetAssessmentCriteria(Helper.CalculationType.SDA, Helper.Regulations.EN17037);

		public override int[] LabelRows => new int[3] { 0, 3, 0 };

		public SDAEN17037Results()
		{
			criterion = Criterion as SDAEN17037Criterion;
		}

		/// <summary>
		/// Only proposed results are labelled; with existing alone the result is empty. The area
		/// block is coloured as a failure when the room does not pass. The median line is coloured
		/// separately, when the median lux is below the target.
		/// </summary>
		public override string GetResultLabel(ComputableEntity ent, LabelDetails ld)
		{
			_ = ld.existing;
			bool proposed = ld.proposed;
			bool showFailures = ld.showFailures;
			bool hidePrefixes = ld.hidePrefixes;
			bool showDFSDAMedian = ld.showDFSDAMedian;
			bool showDFSDAArea = ld.showDFSDAArea;
			string result = "";
			Room r = ent as Room;
			if (proposed)
			{
				SDAEN17037ResultDetails rd = GetResults(r) as SDAEN17037ResultDetails;
				bool areaPr = false;
				if (showDFSDAArea)
				{
					string areaPrStr = CreateLabel(rd.PercentOfAreaPr, 0.0, "P0", "N/R");
					string areaPrMinStr = CreateLabel(rd.PercentOfMinAreaPr, 0.0, "P0", "N/R");
					string areaPrPrefix = (hidePrefixes ? "" : "SDA % of Area: ");
					string areaPrMinPrefix = (hidePrefixes ? "" : "SDA % of Area Min: ");
					result = areaPrPrefix + areaPrStr + TextDal.NewLine + areaPrMinPrefix + areaPrMinStr + TextDal.NewLine;
					areaPr = showFailures && rd.PassOrFail != 1;
				}
				string result2 = "";
				bool medianPr = false;
				if (showDFSDAMedian)
				{
					result2 = (hidePrefixes ? "" : "MI ") + CreateLabel(rd.MedianLux, 0.0, "F0", "N/R") + TextDal.NewLine;
					medianPr = showFailures && rd.MedianLux < rd.TargetLux;
				}
				if (areaPr)
				{
					result = TextDal.ColourText(result, 1);
				}
				if (medianPr)
				{
					result2 = TextDal.ColourText(result2, 1);
				}
				result += result2;
			}
			return result;
		}

		public override ResultDetails GetResults(ComputableEntity ent)
		{
			Room r = ent as Room;
			SDAEN17037ResultDetails rd = new SDAEN17037ResultDetails();
			try
			{
				// Index layout as read here: cc[0] target lux, cc[1] minimum lux, cc[2] hours per
				// year, cc[3] level, cc[4] calculation area.
				double[] cc = r.ClimateCalcFactors[Helper.Regulations.EN17037][Helper.CalculationType.SDA].Result;
				rd.RoomArea = r.Face.Area;
				rd.CalculationArea = cc[4];
				rd.Proposed = r.LitAreas[Helper.CalculationType.SDA].Result[1];
				// A negative lit area means not reported and is carried as -1, which later makes
				// PassOrFail -1.
				rd.PercentOfAreaPr = ((rd.Proposed < 0.0) ? (-1.0) : Helper.Ratio(rd.Proposed, rd.CalculationArea, RoundingPrecision));
				rd.ProposedMin = r.LitAreas[Helper.CalculationType.SDA].Result[2];
				rd.PercentOfMinAreaPr = ((rd.ProposedMin < 0.0) ? (-1.0) : Helper.Ratio(rd.ProposedMin, rd.CalculationArea, RoundingPrecision));
				rd.TargetLux = cc[0];
				rd.TargetMinLux = cc[1];
				rd.HrPerYr = cc[2];
				rd.Level = cc[3];
				rd.AvgLux = r.DaylightAutonomyResults[4];
				rd.OccupiedHours = r.DaylightAutonomyResults[5];
				// A negative level is clamped to 0 before it is cast to int for the criterion
				// lookup.
				if (rd.Level < 0.0)
				{
					rd.Level = 0.0;
				}
				string spaceType = (r.HasHorizontalWindow ? "Lit With Rooflights" : "Lit With Windows");
				SDAEN17037Criterion c = (SDAEN17037Criterion)criterion.GetCriterion(new SDAEN17037Criterion
				{
					SpaceType = spaceType,
					IsSelected = false,
					Level = (int)rd.Level
				});
				rd.AreaToComply = Helper.Round(c.AreaToComply, RoundingPrecision);
				rd.AreaToComplyMin = Helper.Round(c.AreaToComply2, RoundingPrecision);
				// Rooflit rooms take the minimum lux from the criterion and need only the main
				// area target, while window-lit rooms must meet both targets. For example, with a
				// criterion at level 0, PercentOfAreaPr 0.6 against AreaToComply 0.5 gives
				// AchievedCredit 1 for a rooflit room. A window-lit room also needs
				// PercentOfMinAreaPr at or above AreaToComplyMin.
				if (r.HasHorizontalWindow)
				{
					rd.TargetMinLux = c.TargetLuxMin;
					rd.AchievedCredit = ((rd.PercentOfAreaPr >= rd.AreaToComply) ? (c.Level + 1) : 0);
				}
				else
				{
					rd.AchievedCredit = ((rd.PercentOfAreaPr >= rd.AreaToComply && rd.PercentOfMinAreaPr >= rd.AreaToComplyMin) ? (c.Level + 1) : 0);
				}
				rd.PassOrFail = ((rd.PercentOfAreaPr < 0.0) ? (-1) : ((rd.AchievedCredit != 0) ? 1 : 0));
				rd.WrapCalcInfo(r, Helper.CalculationType.SDA);
				// Results whose version compares below the threshold get -1 for the median instead
				// of the stored value.
				if (Helper.CompareVer(rd.Version, "6.0.0.8") >= 0)
				{
					rd.MedianLux = r.DaylightAutonomyResults[4];
				}
				else
				{
					rd.MedianLux = -1.0;
				}
			}
			catch (Exception ex)
			{
				// Any failure, such as a missing dictionary key or a non-room entity, is logged,
				// and the partly filled details are still returned.
				Helper.Logger.Log(ex.Message);
			}
			return rd;
		}

		/// <summary>
		/// Always -1, so this result type reports no single pass target.
		/// </summary>
		public double GetPassTarget(Helper.GROUPS group)
		{
			return -1.0;
		}

		/// <summary>
		/// Passes the requested mode through unchanged.
		/// </summary>
		public Helper.LegendMode GetLegendMode(Helper.LegendMode legendMode)
		{
			return legendMode;
		}

		/// <summary>
		/// Colours only rooms with a reported result, always as the proposed group. Failing rooms
		/// get a legend colour in gradient mode, or in band mode with more than two legend values.
		/// Passing rooms, and failing rooms in other modes, get the pass/fail colour.
		/// </summary>
		public SolidColour GetSolidColor(Helper.GROUPS group, ComputableEntity entity, LegendInfo calcTypeLegendInfo, Helper.LegendMode legendMode)
		{
			if (!(entity is Room r))
			{
				return SolidColour.Transparent;
			}
			group = Helper.GROUPS.Group_Proposed;
			SDAResultDetails rd = GetResults(r) as SDAResultDetails;
			if (rd == null || rd.PassOrFail < 0)
			{
				return SolidColour.Transparent;
			}
			if (rd.PassOrFail != 1 && ((legendMode == Helper.LegendMode.Band && calcTypeLegendInfo != null && calcTypeLegendInfo.Values.Count > 2) || legendMode == Helper.LegendMode.Gradient))
			{
				double val = rd.MedianLux;
				double medianTarget = 100.0;
				// When the first legend entry's Mode is 0, the area percentage is multiplied by
				// 100, so 0.45 becomes 45; otherwise median lux picks the band.
				if (calcTypeLegendInfo != null && calcTypeLegendInfo.Values.HasElement() && calcTypeLegendInfo.Values[0].Mode == 0)
				{
					val = rd.PercentOfAreaPr * medianTarget;
				}
				int colorIndex = GetBandResultLegendIndex(calcTypeLegendInfo, val, group);
				return new SolidColour(calcTypeLegendInfo.LegendResults[colorIndex].Key, true, calcTypeLegendInfo.LegendResults[colorIndex].Color);
			}
			return GetPassFailSolidColour(rd.PassOrFail == 1, false);
		}
	}
}

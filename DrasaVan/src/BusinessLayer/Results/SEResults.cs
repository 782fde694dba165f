/*
 * Computes sunlight exposure in hours for windows and rooms and presents it as labels, legend
 * colours and Failed/Minimum/Medium/High ratings. Stored exposure values are divided by 60 and
 * rounded to one decimal, and negative values are kept as -1 to mean not reported. GetResults
 * dispatches on entity type. Rooms read their lit-area result and get ratings, while windows use
 * their own exposure array and feed the pass/fail solid colouring. The 1.5 hour pass and 1.4 hour
 * near-pass limits recur across the label, legend and colour methods.
 */
using BridaNex;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;

namespace DrasaVan.BusinessLayer.Results
{
	/// <summary>
	/// Per-entity exposure in hours for the existing and proposed schemes; the ratings are filled
	/// only for rooms.
	/// </summary>
	public class SEResultDetails : ResultDetails
	{
		public double ExistingHours;

		public double ProposedHours;

		public string ExistingRating;

		public string ProposedRating;
	}
	internal class SEResults : CalculationResults, ISolidResults
	{
		private SEEN17037Criterion criterion;

		public override Helper.Regulations Regulation => Helper.Regulations.EN17037UK;

		public override AssessmentCriterion Criterion => ProjectDetails.Instance.GetAssessmentCriteria(Helper.CalculationType.SE, Helper.Regulations.EN17037);

		public override int[] LabelRows => new int[3] { 1, 1, 1 };

		public SEResults()
		{
			criterion = Criterion as SEEN17037Criterion;
		}

		/// <summary>
		/// Uses a 1.5 hour failure threshold.
		/// </summary>
		public override string GetResultLabel(ComputableEntity ent, LabelDetails ld)
		{
			return GetResultLabel(ent, ld, 1.5);
		}

		/// <summary>
		/// When both schemes are shown, only the proposed hours decide the failure colouring. With
		/// neither flag set, the label is empty.
		/// </summary>
		public string GetResultLabel(ComputableEntity ent, LabelDetails ld, double tolerance)
		{
			bool existing = ld.existing;
			bool proposed = ld.proposed;
			bool showFailures = ld.showFailures;
			bool hidePrefixes = ld.hidePrefixes;
			string result = "";
			SEResultDetails rd = GetResults(ent) as SEResultDetails;
			string existingStr = CreateLabel(rd.ExistingHours, 0.0, "F1", "N/R");
			string proposedStr = CreateLabel(rd.ProposedHours, 0.0, "F1", "N/R");
			bool prFail = false;
			string NL = TextDal.NewLine;
			if (existing && !proposed)
			{
				result = (hidePrefixes ? "" : "SE: ") + existingStr + NL;
				prFail = showFailures && rd.ExistingHours < tolerance;
			}
			else if (!existing && proposed)
			{
				result = (hidePrefixes ? "" : "SE: ") + proposedStr + NL;
				prFail = showFailures && rd.ProposedHours < tolerance;
			}
			else if (existing && proposed)
			{
				string existingPrefix = (hidePrefixes ? "" : "SE Ex: ");
				string proposedPrefix = (hidePrefixes ? "" : "SE Pr: ");
				result = existingPrefix + existingStr + NL + proposedPrefix + proposedStr + NL;
				prFail = showFailures && rd.ProposedHours < tolerance;
			}
			if (prFail)
			{
				result = TextDal.ColourText(result, 1);
			}
			return result;
		}

		/// <summary>
		/// Band legend over 0 to 4 hours, with colour stops at 0, 1.5, 3 and 4, matching the rating
		/// band edges.
		/// </summary>
		public override CalculationTypeLegend GetDefaultLegend()
		{
			List<string> units = new List<string> { "Hours" };
			LegendRange lr = new LegendRange(0.0, 4.0);
			List<LegendColors> colors = new List<LegendColors>
			{
				new LegendColors(System.Drawing.Color.Red.ToArgb(), lr.Min),
				new LegendColors(System.Drawing.Color.Orange.ToArgb(), 1.5),
				new LegendColors(System.Drawing.Color.Yellow.ToArgb(), 3.0),
				new LegendColors(System.Drawing.Color.Green.ToArgb(), lr.Max)
			};
			List<LegendRange> ranges = new List<LegendRange> { lr };
			LegendMinMaxValues l = new LegendMinMaxValues
			{
				Units = units,
				MinMaxRanges = ranges
			};
			return new CalculationTypeLegend
			{
				CalculationType = calcType,
				LegendValues = l,
				BandLegendColors = new LegendInfo(calcType, colors)
			};
		}

		/// <summary>
		/// Pass at 1.5 hours, near pass at 1.4, with 0 as the bottom value.
		/// </summary>
		public override LegendInfo GetPassFailLegend(LegendPassFailColors legendPassFailColors)
		{
			return new LegendInfo
			{
				Key = Helper.CalculationType.SE,
				Values = GetPassFailColors(legendPassFailColors, 1.5, 1.4, 0.0)
			};
		}

		/// <summary>
		/// Needs at least three legend values. It returns index 2 when the value is at or above the
		/// third entry, 1 when at or above the second, else 0. The DEC group judges
		/// extraResultValue1 instead of groupResultValue. A null Values list passes the count
		/// check, because null &lt; 3 is false, but throws on indexing; that is caught and logged,
		/// giving -1.
		/// </summary>
		public override int GetPassFailResultLegendIndex(LegendInfo passFailLegendInfo, double groupResultValue, double extraResultValue1, double extraResultValue2, Helper.GROUPS group, Vector normal)
		{
			if (passFailLegendInfo == null || passFailLegendInfo.Values?.Count < 3)
			{
				return -1;
			}
			try
			{
				int colorIndex;
				if (group == Helper.GROUPS.Group_DEC)
				{
					double prValue = extraResultValue1;
					colorIndex = ((prValue >= passFailLegendInfo.Values[2].ExPrValue) ? 2 : ((prValue >= passFailLegendInfo.Values[1].ExPrValue) ? 1 : 0));
				}
				else
				{
					colorIndex = ((groupResultValue >= passFailLegendInfo.Values[2].ExPrValue) ? 2 : ((groupResultValue >= passFailLegendInfo.Values[1].ExPrValue) ? 1 : 0));
				}
				return colorIndex;
			}
			catch (Exception ex)
			{
				Helper.Logger.Log(ex.Message);
			}
			return -1;
		}

		/// <summary>
		/// Entities other than rooms and windows give null.
		/// </summary>
		public override ResultDetails GetResults(ComputableEntity ent)
		{
			if (ent is Room)
			{
				return GetResults(ent as Room);
			}
			if (ent is Window)
			{
				return GetResults(ent as Window);
			}
			return null;
		}

		private ResultDetails GetResults(Window win)
		{
			SEResultDetails rd = new SEResultDetails();
			if (win == null)
			{
				return rd;
			}
			// For example, a stored 95 gives 95 / 60 = 1.583, rounded to 1.6 hours.
			rd.ExistingHours = ((win.SunlightExposure[0] < 0.0) ? (-1.0) : Helper.Round(win.SunlightExposure[0] / 60.0, 1));
			rd.ProposedHours = ((win.SunlightExposure[1] < 0.0) ? (-1.0) : Helper.Round(win.SunlightExposure[1] / 60.0, 1));
			return rd;
		}

		private ResultDetails GetResults(Room r)
		{
			SEResultDetails rd = new SEResultDetails();
			// A null room, or one without an SE entry, returns details with default field values
			// rather than -1.
			if (r == null || !r.LitAreas.ContainsKey(Helper.CalculationType.SE))
			{
				return rd;
			}
			double[] rs = r.LitAreas[Helper.CalculationType.SE].Result;
			rd.ExistingHours = ((rs[0] < 0.0) ? (-1.0) : Helper.Round(rs[0] / 60.0, 1));
			rd.ProposedHours = ((rs[1] < 0.0) ? (-1.0) : Helper.Round(rs[1] / 60.0, 1));
			rd.ExistingRating = GetRating(rd.ExistingHours);
			rd.ProposedRating = GetRating(rd.ProposedHours);
			rd.WrapCalcInfo(r, Helper.CalculationType.SE);
			return rd;
		}

		/// <summary>
		/// Negative input, the not-reported marker, maps to N/R.
		/// </summary>
		public virtual string GetRating(double v)
		{
			if (v < 0.0)
			{
				return "N/R";
			}
			// Bands: below 1.5 failed, 1.5 to under 3 minimum, 3 to under 4 medium, 4 and above
			// high.
			if (v < 1.5)
			{
				return "Failed";
			}
			if (v >= 1.5 && v < 3.0)
			{
				return "Minimum";
			}
			if (v >= 3.0 && v < 4.0)
			{
				return "Medium";
			}
			return "High";
		}

		double ISolidResults.GetPassTarget(Helper.GROUPS group)
		{
			return -1.0;
		}

		/// <summary>
		/// Always pass/fail, whatever mode is asked for.
		/// </summary>
		Helper.LegendMode ISolidResults.GetLegendMode(Helper.LegendMode legendMode)
		{
			return Helper.LegendMode.PassFail;
		}

		/// <summary>
		/// Applies the default 1.5 pass and 1.4 near-pass limits.
		/// </summary>
		public virtual SolidColour GetSolidColor(Helper.GROUPS group, ComputableEntity entity, LegendInfo calcTypeLegendInfo, Helper.LegendMode legendMode)
		{
			return GetSolidColor(group, entity, 1.5, 1.4);
		}

		public SolidColour GetSolidColor(Helper.GROUPS group, ComputableEntity entity, double PassTolerance, double NearPassTolerance)
		{
			// Only windows are coloured, and a window with both schemes unreported stays
			// transparent.
			if (!(entity is Window win) || (win.SunlightExposure[0] < 0.0 && win.SunlightExposure[1] < 0.0))
			{
				return SolidColour.Transparent;
			}
			bool pass;
			bool nearPass;
			SEResultDetails rd = GetResults(win) as SEResultDetails;
			// In the DEC group, a near-passing proposed value that beats existing takes the gain
			// colour before the pass/fail check. For example, existing 1.0 and proposed 1.5 give
			// Ratio 1.5 and the gain colour. Groups other than DEC, existing and proposed are
			// transparent.
			if (group == Helper.GROUPS.Group_DEC)
			{
				pass = rd.ProposedHours >= PassTolerance;
				nearPass = rd.ProposedHours >= NearPassTolerance;
				rd.Ratio = rd.ProposedHours / rd.ExistingHours;
				if (nearPass && rd.Ratio > 1.0)
				{
					return GainSolidColor;
				}
			}
			else if (group == Helper.GROUPS.Group_Existing)
			{
				pass = rd.ExistingHours >= PassTolerance;
				nearPass = rd.ExistingHours >= NearPassTolerance;
			}
			else if (group == Helper.GROUPS.Group_Proposed)
			{
				pass = rd.ProposedHours >= PassTolerance;
				nearPass = rd.ProposedHours >= NearPassTolerance;
			}
			else
			{
				return SolidColour.Transparent;
			}
			return GetPassFailSolidColour(pass, nearPass);
		}
	}
}

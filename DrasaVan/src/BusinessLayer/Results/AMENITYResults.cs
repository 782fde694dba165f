/*
 * Builds the amenity results: for each Amenity it reads the AMENITY lit-area Result array, derives
 * percentages, a ratio and a pass/fail flag, and uses them for text labels, legend settings and
 * solid colours. GetResults fills an AMENITYResultDetails that GetResultLabel and GetSolidColor
 * both reuse, and GetSelfTestResults does the same for self-tests without an existing value. The
 * constructor caches the criterion and its rounded targets. Every later method reads those cached
 * values.
 */
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using Helper = BridaNex.Helper;

namespace DrasaVan.BusinessLayer.Results
{
	internal class AMENITYResults : CalculationResults, ISolidResults
	{
		double passTarget;
		double ratioTarget;
		private AMENITYBRECriterion criterion;

		public override Regulations Regulation => Regulations.AMENITY;
		public override AssessmentCriterion Criterion => ProjectDetails.Instance.GetAssessmentCriteria(BridaNex.Helper.CalculationType.AMENITY, Regulations.BRE);
		public override int[] LabelRows => new int[] { 1, 1, 2 };

		public AMENITYResults()
		{
			// The cast uses "as", so a criterion of another type leaves this null, and the next
			// line then throws.
			this.criterion = this.Criterion as AMENITYBRECriterion;
			// Both targets are rounded with the same RoundingPrecision that the result methods
			// pass to Helper.Ratio.
			this.passTarget = Helper.Round(this.criterion.PassTarget, RoundingPrecision);
			this.ratioTarget = Helper.Round(this.criterion.RatioTarget, RoundingPrecision);
		}

		public override string GetResultLabel(ComputableEntity ent, LabelDetails ld)
		{
			var existing = ld.existing;
			var proposed = ld.proposed;
			var showFailures = ld.showFailures;
			var hidePrefixes = ld.hidePrefixes;

			string groupLabel = "";
			AMENITYResultDetails amenityResults = this.GetResults(ent) as AMENITYResultDetails;
			// The standard P0 format shows a fraction as a whole percent, so 0.456 gives "46%".
			// "N/R" is passed as the alternate text.
			string existingStr = CreateLabel(amenityResults.litAreaExPercent, 0, "P0", "N/R");
			string proposedStr = CreateLabel(amenityResults.litAreaPrPercent, 0, "P0", "N/R");
			var failing = false;

			var eol = TextDal.NewLine;
			string areaText = "";
			if (ld.showAmenityArea)
			{
				string areaStr = hidePrefixes ? "" : "Area: ";
				areaText += string.Format("{0}{1:0.00}{2}", areaStr, amenityResults.amenityArea, eol);
			}

			// Which flags are set picks the label layout. If neither existing nor proposed is set,
			// no branch runs and the label is empty.
			if (existing && !proposed)
			{
				string ExStr = hidePrefixes ? "" : "Amn: ";
				groupLabel = areaText + ExStr + existingStr + eol;

				failing = showFailures && amenityResults.litAreaExPercent < this.passTarget;
			}
			else if (proposed && !existing)
			{
				string PrStr = hidePrefixes ? "" : "Amn: ";
				groupLabel = areaText + PrStr + proposedStr + eol;

				failing = showFailures && amenityResults.litAreaPrPercent < this.passTarget;
			}
			else if (existing && proposed)
			{
				// The ratio shows "N/R" when both values are negative or the ratio is negative.
				// Otherwise it has two decimals, so 1.234 gives "1.23".
				string ratioStr = (amenityResults.Existing < 0 && amenityResults.Proposed < 0) || amenityResults.Ratio < 0 ? "N/R" : string.Format("{0:0.00}", amenityResults.Ratio);
				string ExStr = hidePrefixes ? "" : "Amn Ex: ";
				string PrStr = hidePrefixes ? "" : "Amn Pr: ";
				string Ratio = hidePrefixes ? "" : "P/E: ";
				groupLabel = areaText + ExStr + existingStr + eol + PrStr + proposedStr + eol + Ratio + ratioStr + eol;

				// Any PassOrFail other than 1 marks the label as failing, including the not-rated
				// value -1.
				failing = showFailures && amenityResults.PassOrFail != 1;
			}

			if (failing)
			{
				groupLabel = TextDal.ColourText(groupLabel, 1);
			}

			return groupLabel;
		}

		/// <summary>
		/// The default legend has five colour bands. They sit at 0, 30, 60, 90 and 120 on the
		/// minutes scale, and at 0, 0.2, 0.4, 0.6 and 0.8 on the ratio scale.
		/// </summary>
		public override CalculationTypeLegend GetDefaultLegend()
		{
			var units = new List<string> { "Minutes" };
			var minMaxRangeMarkerChange = new LegendRange(0, 120);
			var minMaxRatioMarkerChange = new LegendRange(0, 0.8);
			var lossGainColors = new LegendLossGainColors(Color.Red, Color.Green);
			var calcTypeLegend = new CalculationTypeLegend
			{
				CalculationType = this.calcType,
				LegendValues = new LegendMinMaxValues
				{
					Units = units,
					MinMaxRanges = new List<LegendRange> { minMaxRangeMarkerChange },
					RatioMinMaxRange = minMaxRatioMarkerChange,
					LossGainColors = lossGainColors
				},
				BandLegendColors = new LegendInfo(this.calcType, new List<LegendColors>
				{
					new LegendColors(Color.Purple.ToArgb(), minMaxRangeMarkerChange.Min, Color.Purple.ToArgb(), minMaxRatioMarkerChange.Min),
					new LegendColors(Color.Blue.ToArgb(), 30, Color.Blue.ToArgb(), 0.2),
					new LegendColors(Color.Cyan.ToArgb(), 60, Color.Cyan.ToArgb(), 0.4),
					new LegendColors(Color.Orange.ToArgb(), 90, Color.Orange.ToArgb(), 0.6),
					new LegendColors(Color.Yellow.ToArgb(), minMaxRangeMarkerChange.Max, Color.Yellow.ToArgb(), minMaxRatioMarkerChange.Max)
				})
			};
			return calcTypeLegend;

		}

		public override LegendInfo GetPassFailLegend(LegendPassFailColors legendPassFailColors)
		{
			// PassTolerance is multiplied by 100 before it is passed to GetPassFailColors.
			double passFactor = criterion.PassFactor;
			return new LegendInfo
			{
				Key = BridaNex.Helper.CalculationType.AMENITY,
				Values = GetPassFailColors(legendPassFailColors, passFactor, ratioTarget, criterion.PassTolerance * 100)
			};
		}

		/// <summary>
		/// Returns 2, 1 or 0 by comparing against the ExPrValue thresholds of entries 2 and 1. The
		/// compared group uses extraResultValue1 and every other group uses groupResultValue. If
		/// Values is null, the lifted comparison is false, the indexing throws, and the catch
		/// returns -1.
		/// </summary>
		public override int GetPassFailResultLegendIndex(LegendInfo passFailLegendInfo, double groupResultValue, double extraResultValue1, double extraResultValue2, GROUPS group, Vector normal)
		{
			if (passFailLegendInfo == null || passFailLegendInfo.Values?.Count < 3)
			{
				return -1;
			}
			try
			{
				if (group == GROUPS.Proposed_with_existing_compared)
				{
					var value = extraResultValue1;
					return value >= passFailLegendInfo.Values[2].ExPrValue ? 2 : value >= passFailLegendInfo.Values[1].ExPrValue ? 1 : 0;
				}
				else
				{
					return groupResultValue >= passFailLegendInfo.Values[2].ExPrValue ? 2 : groupResultValue >= passFailLegendInfo.Values[1].ExPrValue ? 1 : 0;
				}
			}
			catch (Exception ex)
			{
				Helper.Logger.Log(ex.Message);
			}
			return -1;
		}

		public override ResultDetails GetResults(ComputableEntity ent)
		{
			return GetResults((Amenity)ent);
		}

		public override ResultDetails GetSelftestResults(ComputableEntity ent)
		{
			return GetSelfTestResults((Amenity)ent);
		}

		/// <summary>
		/// Self-test results have no existing value. Ratio is the same Helper.Ratio of Proposed
		/// against the area, and it passes only when it reaches passTarget.
		/// </summary>
		private AMENITYResultDetails GetSelfTestResults(Amenity amenity)
		{
			AMENITYResultDetails results = new AMENITYResultDetails();
			try
			{
				results.amenityArea = amenity.Face.Area;
				// A third Result entry, when present, replaces the face area as the divisor.
				if (amenity.LitAreas[BridaNex.Helper.CalculationType.AMENITY].Result.Length >= 3)
				{
					results.amenityArea = amenity.LitAreas[BridaNex.Helper.CalculationType.AMENITY].Result[2];
				}
				results.Proposed = amenity.LitAreas[BridaNex.Helper.CalculationType.AMENITY].Result[1];
				results.litAreaPrPercent = Helper.Ratio(results.Proposed, results.amenityArea, RoundingPrecision);
				results.Ratio = Helper.Ratio(results.Proposed, results.amenityArea, RoundingPrecision);
				results.PassOrFail = results.Proposed < 0 ? -1 : results.Ratio >= this.passTarget ? 1 : 0;
				results.WrapCalcInfo(amenity, BridaNex.Helper.CalculationType.AMENITY);
			}
			catch (Exception ex)
			{
				Helper.Logger.Log(ex.Message);
				results.PassOrFail = -1;
			}
			return results;
		}

		private AMENITYResultDetails GetResults(Amenity amenity)
		{
			AMENITYResultDetails results = new AMENITYResultDetails();
			try
			{
				results.amenityArea = amenity.Face.Area;
				if (amenity.LitAreas[BridaNex.Helper.CalculationType.AMENITY].Result.Length >= 3)
				{
					results.amenityArea = amenity.LitAreas[BridaNex.Helper.CalculationType.AMENITY].Result[2];
				}
				results.Existing = amenity.LitAreas[BridaNex.Helper.CalculationType.AMENITY].Result[0];
				results.Proposed = amenity.LitAreas[BridaNex.Helper.CalculationType.AMENITY].Result[1];
				results.litAreaExPercent = Helper.Ratio(results.Existing, results.amenityArea, RoundingPrecision);
				results.litAreaPrPercent = Helper.Ratio(results.Proposed, results.amenityArea, RoundingPrecision);
				// A negative Proposed sets Ratio to -1 without calling Helper.Ratio.
				results.Ratio = results.Proposed < 0 ? -1 : Helper.Ratio(results.Proposed, results.Existing, RoundingPrecision);
				// A negative value on either side gives -1 (not rated). Otherwise one met target
				// is enough: with passTarget 0.5 and ratioTarget 0.8, a percent of 0.4 with a
				// ratio of 0.85 gives 1.
				results.PassOrFail = results.Proposed < 0 || results.Existing < 0 ? -1 : results.litAreaPrPercent >= this.passTarget || results.Ratio >= this.ratioTarget ? 1 : 0;
				results.WrapCalcInfo(amenity, BridaNex.Helper.CalculationType.AMENITY);
			}
			catch (Exception ex)
			{
				Helper.Logger.Log(ex.Message);
				// After an exception, the fields already assigned keep their values and only
				// PassOrFail is forced to -1.
				results.PassOrFail = -1;
			}
			return results;
		}

		double ISolidResults.GetPassTarget(GROUPS group)
		{
			// Returns -1 for every group.
			return -1;
		}

		LegendMode ISolidResults.GetLegendMode(LegendMode legendMode)
		{
			// The requested mode is ignored and PassFail is always used.
			return LegendMode.PassFail;
		}

		SolidColour ISolidResults.GetSolidColor(GROUPS group, ComputableEntity entity, LegendInfo calcTypeLegendInfo, LegendMode legendMode)
		{
			var amenity = entity as Amenity;
			if (amenity == null)
			{
				return SolidColour.Transparent;
			}
			AMENITYResultDetails results = GetResults(amenity);
			bool pass, warn;
			// The warning margins sit one PassTolerance below each target. For example, a
			// passTarget of 0.5 with a tolerance of 0.05 warns from 0.45.
			var warningMargin = this.passTarget - criterion.PassTolerance;
			var ratioWarningMargin = this.ratioTarget - criterion.PassTolerance;

			// A space with no lit area before or after gets no colour, nor does a not rated space
			// (a negative value) in the compared group.
			if ((results.Existing <= 0 && results.Proposed <= 0) || (group == GROUPS.BOTH && results.PassOrFail == -1))
			{
				return DrasaVan.BusinessLayer.Settings.SolidColour.Transparent;
			}

			if (group == GROUPS.BOTH)
			{
				pass = results.PassOrFail == 1;
				// In the combined group a warning needs only one margin to be met, which mirrors
				// the either-target pass rule.
				warn = results.litAreaPrPercent >= warningMargin || results.Ratio >= ratioWarningMargin;
			}
			else if (group == GROUPS.EXISTING)
			{
				pass = results.litAreaExPercent >= this.passTarget;
				warn = results.litAreaExPercent >= warningMargin;
			}
			else if (group == GROUPS.PROPOSED)
			{
				pass = results.litAreaPrPercent >= this.passTarget;
				warn = results.litAreaPrPercent >= warningMargin;
			}
			else
			{
				// Groups other than BOTH, EXISTING and PROPOSED get no colour.
				return SolidColour.Transparent;
			}
			return GetPassFailSolidColour(pass, warn);
		}
	}
}

/*
 * Produces useful daylight illuminance results for rooms under the EFA criteria. GetResults reads
 * the room's EFA climate factors and UDI lit-area results, finds the pass target for the room's
 * property and room type, and grades the main UDI value against it. The label shows only the
 * proposed value, and the default legend supplies the same colour bands for each of three modes.
 */
using BridaNex;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DrasaVan.BusinessLayer.Results
{
	/// <summary>
	/// Filled by UDIEFAResults.GetResults, where the UDI shares are rounded to RoundingPrecision.
	/// </summary>
	public class UDIEFAResultDetails : ResultDetails
	{
		public double RoomArea;

		public double CalculationArea;

		public double UDIaEFA;

		public double MinUDIaEFA;

		public double OccupiedHours;

		public double SpacePercentBelowTargetUDIa;

		public double HrPerYrEFA;

		public double TargetLuxMinEFA;

		public double TargetLuxMaxEFA;

		public double TargetAvgUDIaEFA;
	}
	internal class UDIEFAResults : CalculationResults
	{
		private UDIEFACriterion criterion;

		public override Helper.Regulations Regulation => Helper.Regulations.ISO17037;

		public override AssessmentCriterion Criterion => ProjectDetails.Instance.GetAssessmentCriteria(Helper.CalculationType.UDI, Helper.Regulations.EFA);

		public override int[] LabelRows => new int[3] { 0, 1, 0 };

		public UDIEFAResults()
		{
			criterion = Criterion as UDIEFACriterion;
		}

		/// <summary>
		/// Empty unless proposed is requested. The line is coloured as a failure whenever
		/// PassOrFail is not 1, which includes unreported results.
		/// </summary>
		public override string GetResultLabel(ComputableEntity ent, LabelDetails ld)
		{
			_ = ld.existing;
			bool proposed = ld.proposed;
			bool showFailures = ld.showFailures;
			bool hidePrefixes = ld.hidePrefixes;
			string result = "";
			if (proposed)
			{
				UDIEFAResultDetails rd = GetResults(ent) as UDIEFAResultDetails;
				string proposedStr = CreateLabel(rd.UDIaEFA, 0.0, "P0", "N/R");
				string proposedPrefix = (hidePrefixes ? "" : "UDI: ");
				result = proposedPrefix + proposedStr + TextDal.NewLine;
				if (showFailures && rd.PassOrFail != 1)
				{
					result = TextDal.ColourText(result, 1);
				}
			}
			return result;
		}

		/// <summary>
		/// Three identical 0 to 80 hour-percent ranges, one each for legend modes 0, 1 and 2, each
		/// with stops at 0, 20, 40, 60, 70 and 80; band and gradient both start in mode 1.
		/// </summary>
		public override CalculationTypeLegend GetDefaultLegend()
		{
			List<string> units = new List<string> { "Hour %", "Hour %", "Hour %" };
			LegendRange lr2 = new LegendRange(0.0, 80.0);
			List<LegendColors> colors = new List<LegendColors>
			{
				new LegendColors(Color.Violet.ToArgb(), 0.0, 0),
				new LegendColors(Color.Indigo.ToArgb(), 20.0, 0),
				new LegendColors(Color.Green.ToArgb(), 40.0, 0),
				new LegendColors(Color.Yellow.ToArgb(), 60.0, 0),
				new LegendColors(Color.Orange.ToArgb(), 70.0, 0),
				new LegendColors(Color.Red.ToArgb(), 80.0, 0),
				new LegendColors(Color.Violet.ToArgb(), 0.0, 1),
				new LegendColors(Color.Indigo.ToArgb(), 20.0, 1),
				new LegendColors(Color.Green.ToArgb(), 40.0, 1),
				new LegendColors(Color.Yellow.ToArgb(), 60.0, 1),
				new LegendColors(Color.Orange.ToArgb(), 70.0, 1),
				new LegendColors(Color.Red.ToArgb(), 80.0, 1),
				new LegendColors(Color.Violet.ToArgb(), 0.0, 2),
				new LegendColors(Color.Indigo.ToArgb(), 20.0, 2),
				new LegendColors(Color.Green.ToArgb(), 40.0, 2),
				new LegendColors(Color.Yellow.ToArgb(), 60.0, 2),
				new LegendColors(Color.Orange.ToArgb(), 70.0, 2),
				new LegendColors(Color.Red.ToArgb(), 80.0, 2)
			};
			List<LegendRange> ranges = new List<LegendRange> { lr2, lr2, lr2 };
			LegendMinMaxValues l = new LegendMinMaxValues
			{
				Units = units,
				ModeBand = 1,
				ModeGradient = 1,
				MinMaxRanges = ranges
			};
			return new CalculationTypeLegend
			{
				CalculationType = calcType,
				LegendValues = l,
				BandLegendColors = new LegendInfo(calcType, colors)
			};
		}

		public override ResultDetails GetResults(ComputableEntity ent)
		{
			Room r = ent as Room;
			UDIEFAResultDetails rd = new UDIEFAResultDetails();
			try
			{
				// As read here: cc[0] minimum lux, cc[1] maximum lux, cc[2] hours per year, cc[3]
				// calculation area; rs[0] main UDI, rs[1] minimum, rs[2] occupied hours, rs[3]
				// share of space below target.
				double[] cc = r.ClimateCalcFactors[Helper.Regulations.EFA][Helper.CalculationType.UDI].Result;
				rd.RoomArea = r.Face.Area;
				rd.CalculationArea = cc[3];
				double[] rs = r.LitAreas[Helper.CalculationType.UDI].Result;
				rd.UDIaEFA = Helper.Round(rs[0], RoundingPrecision);
				rd.MinUDIaEFA = Helper.Round(rs[1], RoundingPrecision);
				rd.OccupiedHours = rs[2];
				rd.SpacePercentBelowTargetUDIa = Helper.Round(rs[3], RoundingPrecision);
				rd.TargetLuxMinEFA = cc[0];
				rd.TargetLuxMaxEFA = cc[1];
				rd.HrPerYrEFA = cc[2];
				UDIEFACriterion c = (UDIEFACriterion)criterion.GetCriterion(new ClimateCriterion
				{
					PropertyType = r.PropertyType,
					SpaceType = r.RoomType
				});
				rd.TargetAvgUDIaEFA = Helper.Round(c.PassTarget, RoundingPrecision);
				// A negative UDI means not reported and gives -1. Otherwise the room passes when
				// at or above the rounded target, so 0.55 against 0.5 gives 1.
				rd.PassOrFail = ((rd.UDIaEFA < 0.0) ? (-1) : ((rd.UDIaEFA >= rd.TargetAvgUDIaEFA) ? 1 : 0));
				rd.WrapCalcInfo(r, Helper.CalculationType.UDI);
			}
			catch (Exception ex)
			{
				// Missing data or a non-room entity is logged, and the partly filled details are
				// still returned.
				Helper.Logger.Log(ex.Message);
			}
			return rd;
		}
	}
}

/*
 * Builds one project-level JSON file for a report and writes it under a single "ProjectInfo" root.
 * CreateProjectInfo gathers the project name and number from detail tags, the location and climate
 * data, the formatted coordinate shift, the pass/fail colors, and one legend list per calculation
 * type. Each legend list comes from CreateCalcTypeLegendColors, which sorts the entries by value,
 * wraps each in a ResultLegendColor and gives it a range label or a group label. PassFailColors
 * and ResultLegendColor turn drawing colors into "(B=..,G=..,R=..,A=255)" strings, so alpha is
 * always written as 255 whatever the source alpha is.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

using BridaNex;
using SelteVel.Reports.JSON;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace SelteVel.Reports.JSON
{
	public class ProjectInfoJSON
	{

		public string ExporterVersion { get; set; }
		public string ProjectName { get; set; }
		public string ProjectNo { get; set; }
		public string TaldetecLocation { get; set; }
		public string ScenarioName { get; set; }

		public string ClimateLocation { get; set; }
		public double ClimateLocationLatitude { get; set; }
		public double ClimateLocationLongitude { get; set; }

		/// <summary>
		/// Holds the shift as a preformatted string with six decimals per axis, not as a point.
		/// </summary>
		public string ShiftCoordinate { get; set; }


		public PassFailColors PassFailColors { get; set; }
		public List<ResultLegendColor> VscBreakdownCategories { get; set; }
		public List<ResultLegendColor> ApshBreakdownCategories { get; set; }
		public List<ResultLegendColor> WpshBreakdownCategories { get; set; }
		public List<ResultLegendColor> RolBreakdownCategories { get; set; }
		public List<ResultLegendColor> DdBreakdownCategories { get; set; }
		public List<ResultLegendColor> SDALuxBreakdownCategories { get; set; }
		public List<ResultLegendColor> SDAHourBreakdownCategories { get; set; }
		public List<ResultLegendColor> SEBreakdownCategories { get; set; }

		public static void CreateProjectInfo(ProjectDetails projectDetails, LegendSettings legendSettings, Point3D shiftCoordinate, string scenarioName, Version exporterVersion, string filePath)
		{
			try
			{
				// These empty defaults stay when no tag matches. The number is then written empty,
				// and the name falls back to the file name below.
				string projName = "";
				string projNo = "";
				string shiftCoord = "(X={0:F6},Y={1:F6},Z={2:F6})";

				if (projectDetails.ProjectDetailTags.HasElement())
				{
					foreach (var projectDetailTag in projectDetails.ProjectDetailTags)
					{
						string key = projectDetailTag.Key;
						string value = projectDetailTag.Value;
						// Keys are compared after lower-casing, so "Project No." also matches. If
						// several tags match, the last one read wins.
						if (key.ToLower() == "project no.")
						{
							projNo = value;
						}
						else if (key.ToLower() == "project name")
						{
							projName = value;
						}
					}
				}

				if (string.IsNullOrWhiteSpace(projName))
				{
					// For example, "Tower_ProjectInfo.json" gives "Tower". Replace removes every
					// occurrence of the suffix, not only a trailing one.
					projName = Path.GetFileNameWithoutExtension(filePath).Replace("_ProjectInfo", "");
				}

				var projectInfoJson = new ProjectInfoJSON
				{
					ExporterVersion = exporterVersion.ToString(),
					ProjectName = projName,
					ProjectNo = projNo,
					ScenarioName = scenarioName,
					TaldetecLocation = projectDetails.TALDETECLocationInfo.Location,
					ClimateLocation = Path.GetFileNameWithoutExtension(projectDetails.WeatherFilePath),
					ClimateLocationLatitude = projectDetails.WeatherInfo.LocationInfo.Latitude,
					ClimateLocationLongitude = projectDetails.WeatherInfo.LocationInfo.Longitude,
					ShiftCoordinate = string.Format(shiftCoord, shiftCoordinate.X, shiftCoordinate.Y,
						shiftCoordinate.Z),
					PassFailColors = new PassFailColors(legendSettings.PassFailSourceColors)
				};

				var vscLegend = legendSettings.GetCalcTypeLegend(CalculationType.VSC).BandLegendColors;
				var apshLegend = legendSettings.GetCalcTypeLegend(CalculationType.APSH).BandLegendColors;
				var wpshLegend = legendSettings.GetCalcTypeLegend(CalculationType.WPSH).BandLegendColors;
				var seLegend = legendSettings.GetCalcTypeLegend(CalculationType.SE).BandLegendColors;
				var sdaLegendSDAH = legendSettings.GetCalcTypeLegend(CalculationType.SDA).BandLegendColors;
				// The SDA legend holds both modes in one value list and is split by Mode. Mode 0
				// entries go to SDAHourBreakdownCategories and Mode 1 entries go to
				// SDALuxBreakdownCategories. Both keep the shared Key.
				var sdaLuxLegendData = new LegendInfo
				{
					Key = sdaLegendSDAH.Key,
					Values = sdaLegendSDAH.Values.Where(y => y.Mode == 0).ToList()
				};
				projectInfoJson.SDAHourBreakdownCategories = CreateCalcTypeLegendColors(sdaLuxLegendData, false, true);
				var sdaHourLegendData = new LegendInfo
				{
					Key = sdaLegendSDAH.Key,
					Values = sdaLegendSDAH.Values.Where(y => y.Mode == 1).ToList()
				};
				projectInfoJson.SDALuxBreakdownCategories = CreateCalcTypeLegendColors(sdaHourLegendData, false, true);

				projectInfoJson.VscBreakdownCategories = CreateCalcTypeLegendColors(vscLegend, false, true);
				projectInfoJson.ApshBreakdownCategories = CreateCalcTypeLegendColors(apshLegend, false, true);
				projectInfoJson.WpshBreakdownCategories = CreateCalcTypeLegendColors(wpshLegend, false, true);

				projectInfoJson.SEBreakdownCategories = CreateCalcTypeLegendColors(seLegend, false, true);

				// ROL takes two fixed entries from configured colors rather than from legend
				// settings. Because addGroupAsCategory is true, this two-entry list is labelled
				// Proposed/Existing instead of with value ranges.
				var rolLegendList = new List<LegendColors>
				{
					new LegendColors(Settings.Instance.ConfigSection.Color.RolProposed, 1),
					new LegendColors(Settings.Instance.ConfigSection.Color.RolExisting, 0)
				};

				var proposedRolLegend = new LegendInfo(CalculationType.ROL, rolLegendList);

				projectInfoJson.RolBreakdownCategories = CreateCalcTypeLegendColors(proposedRolLegend, true, true);

				var ddLegendList = new List<LegendColors>
				{
					new LegendColors(Settings.Instance.ConfigSection.Color.DDProposed, 1),
					new LegendColors(Settings.Instance.ConfigSection.Color.DDExisting, 0)
				};

				var proposedDDLegend = new LegendInfo(CalculationType.DD, ddLegendList);

				projectInfoJson.DdBreakdownCategories = CreateCalcTypeLegendColors(proposedDDLegend, true, true);

				// The anonymous wrapper makes the object the value of a single "ProjectInfo" root
				// property.
				dynamic json = new { ProjectInfo = projectInfoJson };
				SerializationHelper.JSONSerializeHelper.Serialize(json, filePath);
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Turns a legend into labelled entries sorted from highest to lowest ExPrValue. Each label
		/// describes the band between an entry's value and the value of the entry before it.
		/// </summary>
		public static List<ResultLegendColor> CreateCalcTypeLegendColors(LegendInfo legendInfo, bool addGroupAsCategory = false, bool addPassFail = true)
		{
			List<ResultLegendColor> calcTypeLegendColors = new List<ResultLegendColor>();
			// A null or empty legend returns an empty list rather than null, so callers can assign
			// it directly.
			if (legendInfo == null || legendInfo.Values.HasNoElement())
			{
				return calcTypeLegendColors;
			}

			//Order List by Highest Ex or Pr Value
			legendInfo.Values.OrderByDescending(lc => lc.ExPrValue).ToList().ForEach(lc =>
				{
					calcTypeLegendColors.Add(new ResultLegendColor(lc));
				});

			// Group labels are used only when there are exactly two entries. With any other count,
			// addGroupAsCategory has no effect and the range labels below are used.
			if (addGroupAsCategory && calcTypeLegendColors.Count == 2)
			{
				calcTypeLegendColors[0].ResultCategory = "Proposed";
				calcTypeLegendColors[1].ResultCategory = "Existing";

				calcTypeLegendColors[0].RatioCategory = "Proposed";
				calcTypeLegendColors[1].RatioCategory = "Existing";
			}
			else
			{
				// Converts a ratio into a loss percentage. For example, 0.5 gives "50%" and 0.25
				// gives "75%".
				Func<double, string> y = (n) => $"{((1 - n) * 100)}%";
				for (int i = 0; i < calcTypeLegendColors.Count; i++)
				{
					ResultLegendColor calData = calcTypeLegendColors[i];
					// A single-entry list only ever takes this branch, so it gets an open-ended
					// ">=" label.
					if (i == 0)
					{
						if (addPassFail)
						{
							calData.ResultCategory = $"(>= {calData.ResultValue})";
							// A RatioValue of -1 is the marker ResultLegendColor uses for a
							// missing ratio, and it produces an empty ratio label.
							calData.RatioCategory = calData.RatioValue == -1 ? "" : $"Loss (<= " + y(calData.RatioValue) + ")";
						}
						else
						{
							calData.ResultCategory = "Pass";
							calData.RatioCategory = "Pass";
						}

					}
					else if (i == calcTypeLegendColors.Count - 1)
					{
						// The last band is bounded by the previous, higher value and ignores its
						// own ResultValue. For example, sorted values 80, 50, 20 give "(< 50)" for
						// the last entry.
						ResultLegendColor prevCalData = calcTypeLegendColors[i - 1];
						calData.ResultCategory = $"(< {prevCalData.ResultValue})";
						calData.RatioCategory = prevCalData.RatioValue == -1 ? "" : $"Loss (> " + y(prevCalData.RatioValue) + ")";
					}
					else
					{
						ResultLegendColor prevCalData = calcTypeLegendColors[i - 1];
						// With 80, 50, 20, the middle entry gets "(>= 50 - < 80)". Its ratio label
						// runs from the previous entry's loss to its own.
						calData.ResultCategory = $"(>= {calData.ResultValue} - < {prevCalData.ResultValue})";
						calData.RatioCategory = prevCalData.RatioValue == -1 ? "" : $"Loss (> " + y(prevCalData.RatioValue) + " - <= " + y(calData.RatioValue) + ")";
					}
				}
			}

			return calcTypeLegendColors;
		}
	}

	public class PassFailColors
	{
		private Color passColor;
		private Color failColor;
		private Color nearPassColor;

		private Color lossColor;
		private Color gainColor;


		/// <summary>
		/// Channels are written in B, G, R order, and alpha is fixed at 255.
		/// </summary>
		public string PassColor => $"(B={passColor.B},G={passColor.G},R={passColor.R},A=255)";

		public string FailColor => $"(B={failColor.B},G={failColor.G},R={failColor.R},A=255)";

		public string NearPassColor => $"(B={nearPassColor.B},G={nearPassColor.G},R={nearPassColor.R},A=255)";

		public string LossColor => $"(B={lossColor.B},G={lossColor.G},R={lossColor.R},A=255)";

		public string GainColor => $"(B={gainColor.B},G={gainColor.G},R={gainColor.R},A=255)";

		/// <summary>
		/// Copies each source color when the object is built, so later changes to the source do not
		/// change the output strings.
		/// </summary>
		public PassFailColors(LegendPassFailColors passFailSourceColors)
		{
			passColor = passFailSourceColors.PassColor.Color;
			failColor = passFailSourceColors.FailColor.Color;
			nearPassColor = passFailSourceColors.NearPassColor.Color;
			lossColor = passFailSourceColors.LossColor.Color;
			gainColor = passFailSourceColors.GainColor.Color;
		}
	}


	public class ResultLegendColor
	{
		public double ResultValue { get; set; }
		public double RatioValue { get; set; }
		public string Color => $"(B={color.B},G={color.G},R={color.R},A=255)";
		public string ResultCategory { get; set; }
		public string RatioCategory { get; set; }
		
		private System.Drawing.Color color;

		public ResultLegendColor(LegendColors legendColors)
		{
			this.ResultValue = legendColors.ExPrValue;
			// A null ratio becomes -1, which CreateCalcTypeLegendColors checks to leave ratio
			// labels empty.
			this.RatioValue = legendColors.RatioValue == null ? -1 : (double)legendColors.RatioValue.Value;

			// Unpacks a packed ARGB integer. The Color string later drops the alpha channel.
			color = System.Drawing.Color.FromArgb(legendColors.ExPrColor);
		}
	}




}

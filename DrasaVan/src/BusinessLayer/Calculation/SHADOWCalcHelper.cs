/*
 * Shadow helper built on the amenity helper. Init sets the group flags and type name itself and
 * takes the period from the shadow criterion. It loads sun dots once, with an hour filter taken
 * from the start and end hours of that period. A failing or unset period is logged and rethrown.
 * The dot count times the step, divided by 60, is printed as total hours.
 */
namespace DrasaVan.BusinessLayer.Calculation
{
	using System;
	using System.Collections.Generic;

	using DiagramType;

	using BridaNex;
	using static BridaNex.Helper;

	using DrasaVan.BusinessLayer.AssessmentsCriterion;
	using DrasaVan.DataAccessLayer.Framework;

	using Settings;

	/// <summary>
	/// Shadow helper. It takes its period and hour window from the TALDETEC209 shadow criterion and
	/// skips base Init, setting the group flags itself.
	/// </summary>
	public class SHADOWCalcHelper : AMENITYCalcHelper
    {
        public SHADOWCalcHelper(CalculationBll calc) : base(calc) { }

		public override void Init(List<GROUPS> renderGroups)
		{
			this.hasEx = renderGroups.Contains(GROUPS.EXISTING);
			this.hasPr = renderGroups.Contains(GROUPS.PROPOSED);
			this.strCalcType = this.calcObj.CalcType.ToString();
			if (this.sundots.HasNoElement())
			{
				DateTime calcDateMin = DateTime.MinValue;
				DateTime calcDateMax = DateTime.MinValue;
				int fromHour = -1;
				int toHour = -1;
				try
				{
					SHADOWBRECriterion shadowCrit = (SHADOWBRECriterion)ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.SHADOW, Regulations.BRE);
					calcDateMin = shadowCrit.CalcDateMin;
					calcDateMax = shadowCrit.CalcDateMax;
					// The start and end hours of the period filter each day. If the start hour is
					// not before the end hour, for example 9 and 9, both become -1, the same pair
					// the amenity helper passes.
					fromHour = calcDateMin.Hour;
					toHour = calcDateMax.Hour;
					Logger.Log(calcDateMax.ToString());
					if (fromHour >= toHour)
					{
						fromHour = toHour = -1;
					}
					if (calcDateMin == DateTime.MinValue || calcDateMax == DateTime.MinValue)
					{
						throw new Exception("Cannot set calculation date time");
					}
				}
				catch (Exception e)
				{
					Console.WriteLine("Error on loading calculation date time: " + e.Message);
					throw;
				}

				var useApsh = ProjectDetails.Instance.ApshWeatherData;
				this.SunLocation = SunLocation.Create(useApsh ? ProjectDetails.Instance.WeatherInfo.LocationInfo : ProjectDetails.Instance.TALDETECLocationInfo);
				int jump = 1;
				// The step also scales the total hours printed below, so the two stay in step. For
				// example, 480 dots × 1 / 60 prints 8.00.
				this.sundots = this.SunLocation.LoadSunPathDots(calcDateMin, calcDateMax, jump, false, fromHour, toHour);
				if (this.sundots == null)
				{
					throw new Exception("No sun dots to load for this location and date.");
				}

				Console.WriteLine();
				Logger.Log(
					$"{SunLocation.Location}{(useApsh ? string.Empty : "(TALDETEC)")} long {SunLocation.Longitude} lat {SunLocation.Latitude}\n from {calcDateMin.ToString("MMMM dd")} to {calcDateMax.ToString("MMMM dd")}, Hour Filter: {fromHour} to {toHour}");
				Console.WriteLine("Total Hours: {0:F2}", this.sundots.Count * jump/60.0);
				Console.WriteLine(""); // one empty line between cals
            }
		}
    }
}

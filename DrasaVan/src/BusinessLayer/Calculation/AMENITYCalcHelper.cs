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
	/// Helper for open amenity areas. It loads sun dots across the period set by the TALDETEC209
	/// sunlight criterion.
	/// </summary>
	public class AMENITYCalcHelper : CalculationHelper
    {
		public List<SunDot> sundots;

		public double sunlowestAltitude;

		public AMENITYCalcHelper(CalculationBll calc)
            : base(calc)
        {
            this.sundots = new List<SunDot>();
        }

		public override void SetBriroliaImageOption()
		{
			// Amenity calculations never produce a Brirolia image.
			this.WithImage = false;
		}

		public override void Init(List<GROUPS> renderGroups)
		{
			base.Init(renderGroups);
			this.sunlowestAltitude = ProjectDetails.Instance.AmenityIgnoreSunPosBelow;
			AMENITYBRECriterion amenityCrit = (AMENITYBRECriterion)ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.AMENITY, Regulations.BRE);
			// Sun dots persist across Init calls, so the period and location are fixed by the
			// first successful load.
			if (this.sundots.HasNoElement())
			{
				DateTime calcDateMin = DateTime.MinValue;
				DateTime calcDateMax = DateTime.MinValue;
				try
				{
					calcDateMin = amenityCrit.CalcDateMin;
					calcDateMax = amenityCrit.CalcDateMax;
					// MinValue is the default for an unset date, so either bound still at MinValue
					// counts as not configured.
					if (calcDateMin == DateTime.MinValue || calcDateMax == DateTime.MinValue)
					{
						throw new Exception("Cannot set calculation date time");
					}
				}
				catch (Exception e)
				{
                    Console.WriteLine("Error on loading calculation date time: " + e.Message);
					// A missing or unset period is logged and fails the run, as it would
					// otherwise go on with no sun dots.
					throw;
				}

				var useApsh = ProjectDetails.Instance.ApshWeatherData;
				// Choose between the APSH weather location and the TALDETEC location. The log line
				// marks the TALDETEC choice with "(TALDETEC)".
				this.SunLocation = SunLocation.Create(useApsh ? ProjectDetails.Instance.WeatherInfo.LocationInfo : ProjectDetails.Instance.TALDETECLocationInfo);
				this.sundots = this.SunLocation.LoadSunPathDots(calcDateMin, calcDateMax, 1, false, -1, -1);
				if (this.sundots == null)
				{
					throw new Exception("No sun dots to load for this location and date.");
				}

				Console.WriteLine();
				Logger.Log(
					$"{SunLocation.Location}{(useApsh ? string.Empty : "(TALDETEC)")} long {SunLocation.Longitude} lat {SunLocation.Latitude}\n from {calcDateMin.ToString()} to {calcDateMax.ToString()}");
				Console.WriteLine(""); // one empty line between cals
            }
		}
	}
}

/*
 * Sunlight-exposure helper built on the APSH helper. Init loads one day of sun dots for the
 * weather location on the project's SE date. It then removes dots below a minimum solar altitude
 * taken from a latitude table, and finally runs the base Init. Room results sum dot weights as
 * minutes, and the header divides by 60 to show hours.
 */
namespace DrasaVan.BusinessLayer.Calculation
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;

	using DiagramType;

	using BridaNex;
	using static BridaNex.Helper;

	using DrasaVan.DataAccessLayer.Framework;

	using Settings;

	public class SECalcHelper : APSHCalcHelper
    {
		/// <summary>
		/// Day and month label shown in the header; Init replaces it with the project's SE date
		/// when it loads dots.
		/// </summary>
		string seDate = "21 Mar";

		public SECalcHelper(CalculationBll calc) : base(calc)
        {
			// One sixtieth, which turns minutes into hours.
			this.facadeResultMultiplier = 0.0166666666666667;
		}

		public override void Init(List<GROUPS> renderGroups)
		{
			// Dots are loaded only once. A later Init, with dots already present, goes straight to
			// the base Init.
			if (this.SunLocation == null || this.SunLocation.SunlightDots.Count == 0)
			{
				this.SunLocation = SunLocation.Create(ProjectDetails.Instance.WeatherInfo.LocationInfo);
				DateTime seTestDate = ProjectDetails.Instance.ClimateDaylighting.SE_Date;
				// The window runs 23 hours from the SE date with a step of 1.
				this.SunLocation.SunlightDots = this.SunLocation.LoadSunPathDots(seTestDate, seTestDate.AddHours(23), 1, false, -1, -1);
				Logger.Log(string.Format("Test Date: {0:dd MMMM yyyy}", seTestDate));
				this.seDate = string.Format("{0:dd MMM}", seTestDate);
				double minSunAlt = 0.0;
				if (ProjectDetails.Instance.ClimateDaylighting.IgnoreBelowMinSolarAltitude)
				{
					// The table is by distance from the equator, so a southern site reads it as its northern mirror.
					minSunAlt = this.GetMinSunAltitude(Math.Abs(this.SunLocation.Latitude));
					Logger.Log(string.Format("Minimum Sun altitude for {0}: {1} deg", this.SunLocation.Location, minSunAlt));
				}
				else
				{
					Logger.Log(string.Format("Not ignoring below minimum Sun altitude for {0}", this.SunLocation.Location));
				}				
				
				// With the filter off, minSunAlt stays 0, so dots at or below the horizon (within
				// tolerance) are still removed.
				minSunAlt = Helper.ToRadian(minSunAlt);
				for (int i = 0; i < SunLocation.SunlightDots.Count; i++)
				{
					if (this.SunLocation.SunlightDots[i].Va < minSunAlt + Entity.Tolerance)
					{
						// Removing an item shifts the later dots left, so i steps back to check
						// the dot that moved into slot i.
						this.SunLocation.SunlightDots.RemoveAt(i);
						i--;
					}
				}
				if (this.SunLocation.SunlightDots == null) throw new Exception("No sun dots to load for this location and date.");
			}
			base.Init(renderGroups);            
        }

		#region minsun
		/// <summary>
		/// Piecewise-linear lookup of the minimum altitude in degrees by latitude. A latitude at or
		/// below the first row gives 23, one above the last row gives 7, and anything else is
		/// interpolated between rows i-1 and i. For example, 37.0 lies between 35.54 (23) and 37.9
		/// (21), giving 23 − 2 × 1.46 / 2.36, about 21.76; 52.0 lies between two rows of 12, so it
		/// gives 12.
		/// </summary>
		double GetMinSunAltitude(double locationLatitude)
		{
			double[,] table = {  { 34.88, 23 },
								 { 35.54, 23 },
								 { 37.9, 21 },
								 { 38.73, 20 },
								 { 40.12, 19 },
								 { 40.45, 19 },
								 { 41.8, 18 },
								 { 42, 18 },
								 { 42.73, 18 },
								 { 44.5, 16 },
								 { 45.48, 16 },
								 { 46.22, 15 },
								 { 46.25, 15 },
								 { 47.48, 15 },
								 { 48.12, 14 },
								 { 48.2, 14 },
								 { 48.73, 14 },
								 { 49.36, 13 },
								 { 50.1, 13 },
								 { 50.9, 13 },
								 { 51.15, 12 },
								 { 52.17, 12 },
								 { 52.3, 12 },
								 { 52.47, 12 },
								 { 53.43, 12 },
								 { 54.88, 11 },
								 { 55.63, 10 },
								 { 56.57, 10 },
								 { 59.25, 9 },
								 { 59.65, 9 },
								 { 59.9, 9 },
								 { 60.32, 9 },
								 { 64.13, 7 }
							 };
			int nofRows = table.GetLength(0);
			for (int i = 0; i < nofRows; i++)
			{
				if (locationLatitude <= table[i, 0] + Entity.Tolerance)
				{
					if (i == 0)
					{
						return table[0, 1];
					}
					return (table[i, 1] - table[i - 1, 1]) / (table[i, 0] - table[i - 1, 0]) * (locationLatitude - table[i - 1, 0]) + table[i - 1, 1]; // interpolated number
				}
			}
			return table[nofRows - 1, 1];
		}

		#endregion minsun
		public override Bitmap DrawHeader(string winId, double[] resultsEx, double[] resultsPr, double uniqEx, double uniqPr)
        {
            // For each group the two result slots are summed and converted from minutes to hours
            // at two decimals, so 90 + 30 gives 2. A negative sum prints N/R.
            double jsonEx = Helper.Round((resultsEx[0] + resultsEx[1]) / 60, 2);
            double jsonPr = Helper.Round((resultsPr[0] + resultsPr[1]) / 60, 2);

            // The unique value is shown as -1 for a group that was not rendered.
            double strUnqEx = hasEx ? Helper.Round(uniqEx / 60, 2) : -1;
            double strUnqPr = hasPr ? Helper.Round(uniqPr / 60, 2) : -1;

            string strEx = jsonEx < 0 ? "Ex: N/R" : string.Format("Ex: {0} (uniq. {1})", jsonEx, strUnqEx);
            string strPr = jsonPr < 0 ? "Pr: N/R" : string.Format("Pr: {0} (uniq. {1})", jsonPr, strUnqPr);

            return this.imageHelper.DrawHeader(this.calcObj.ModelName, winId, strEx, strPr, $"{calcObj.CalcType}#{this.seDate}");
        }

        public override void SetRoomResults(List<SunDot> sundots, Room room, GROUPS gr)
        {
            // The room's sunlit minutes go to its SE slots (0 existing, 1 proposed), as the windows'
            // go to SunlightExposure; its sunlight hours keep the room's APSH.
            double minutes = 0;
            sundots.ForEach(sd => minutes += sd.weightSummer + sd.weightWinter);
            room.LitAreas[CalculationType.SE].Result[gr == GROUPS.EXISTING ? 0 : 1] = minutes;
        }

        public override void SetWindowResults(Window win, double [] results)
        {
            if (this.hasEx)
            {
                // Existing takes result slots 0 and 1, proposed takes slots 2 and 3. A group that
                // was not rendered leaves its exposure slot untouched.
                win.SunlightExposure[0] = results[0] + results[1];
            }

            if (this.hasPr)
            {
				win.SunlightExposure[1] = results[2] + results[3];
			}
        }
    }
}

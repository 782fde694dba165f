/*
 * Renders sunpath diagram images for a list of windows. It loads sun positions either for three
 * fixed dates or for a configured date range, then ray-traces each window against the existing and
 * proposed groups. The resulting images are overlaid, joined to a header or legend, and sun dots
 * with hour labels are drawn on top before the image is saved. CalcWindows fills the shared
 * sunpathDots and isDefaultdates fields, which CalcWindow and DrawSunPath read, so it must run
 * first. A failure on one window is logged and the window is added to the error list without
 * stopping the others.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using BridaNex;
using static BridaNex.Helper;

using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;

namespace DravoVan.BusinessLayer.Calculation
{
	internal class RaySunpathCalc : RayBriroliaCalc
	{
		/// <summary>
		/// Filled once per CalcWindows call and shared by every window; DrawSunPath filters it by
		/// each window's facing instead of reloading it.
		/// </summary>
		List<SunDot> sunpathDots;
		/// <summary>
		/// Set only in the default-dates branch of CalcWindow; otherwise it keeps its previous
		/// value, which is zero if it was never set.
		/// </summary>
		int headerHeight;
		bool isDefaultdates = true;

		public RaySunpathCalc(int width, int height)
			: base(width, height)
		{
		}

		/// <summary>
		/// Returns -1 both for an empty list and after all windows are processed; it returns 0 only
		/// when aborted inside the loop.
		/// </summary>
		public override int CalcWindows(List<Window> wins, List<GROUPS> rendergroups)
		{
			if (wins.HasNoElement())
				return -1;

			this.Initialize(rendergroups);

			// The cached sky illuminances are looked up per window normal in CalcWindow, so
			// caching must happen before the loop.
			calcHelper.CacheSkyIllums(CalcType);

			#region LoadSunpathDots

			//init SunLocation
			calcHelper.SunLocation = SunLocation.Create(ProjectDetails.Instance.ApshWeatherData ? ProjectDetails.Instance.WeatherInfo.LocationInfo : ProjectDetails.Instance.TALDETECLocationInfo);

			//init SunpathDots
			sunpathDots = new List<SunDot>();
			isDefaultdates = ProjectDetails.Instance.DefaultSunpathDates;

			// Default dates append three single-day runs from hour 3 to hour 21, each with a step
			// argument of 5, into one list.
			if (isDefaultdates)
			{
				//3/6/12
				int year = 2018; int day = 21; int hourSt = 3; int hourEd = 21;
				sunpathDots.AddRange(calcHelper.SunLocation.LoadSunPathDots(new DateTime(year, 3, day, hourSt, 0, 0), new DateTime(year, 3, day, hourEd, 0, 0), 5));
				sunpathDots.AddRange(calcHelper.SunLocation.LoadSunPathDots(new DateTime(year, 6, day, hourSt, 0, 0), new DateTime(year, 6, day, hourEd, 0, 0), 5));
				sunpathDots.AddRange(calcHelper.SunLocation.LoadSunPathDots(new DateTime(year, 12, day, hourSt, 0, 0), new DateTime(year, 12, day, hourEd, 0, 0), 5));
				Console.WriteLine("Dates: 21st March, 21st June, 21st December\n");
			}
			else
			{
				DateTime dtStart = ProjectDetails.Instance.SunpathDateStart;
				DateTime dtEnd = ProjectDetails.Instance.SunpathDateEnd;
				int interval = ProjectDetails.Instance.SunpathMinutesInterval;
				// The custom branch replaces the list instead of appending to it, and sets up
				// months and legend colors from the start year, which DrawLegend and
				// GetSunpathColor use later.
				sunpathDots = calcHelper.SunLocation.LoadSunPathDots(dtStart, dtEnd, interval, true);
				calcHelper.SunLocation.InitSunpathMonthsAndLegendColors(dtStart.Year);
				Console.WriteLine("Dates: " + dtStart.ToShortDateString() + " to " + dtEnd.ToShortDateString() + "\n");
			}

			#endregion

			int count = wins.Count;
			for (int i = 0; i < count; i++)
			{
				// Abort is checked only between windows, so a window already in progress finishes
				// before the method returns.
				if (base.Abort)
					return 0;

				Window win = null;
				try
				{
					win = wins[i];

					Console.WriteLine("{0}.{1}", i + 1, win.UniqueId);
					string[] ids = win.GetBriroliaImageNames(CalcType);
					// A roof light is rendered twice, with its normal pointing up into ids[0] and
					// then down into ids[1]; the face keeps the downward normal afterwards.
					if (win.IsRoofLight)
					{
						win.Face.Normal = new Vector(0, 1, 0);
						this.CalcWindow(win, ids[0]);
						win.Face.Normal = new Vector(0, -1, 0);
						this.CalcWindow(win, ids[1]);
					}
					else
						this.CalcWindow(win, ids[0]);
				}
				catch (Exception e)
				{
					string msg = string.Format("{0}: {1}\n", win.UniqueId, e.Message);
					Console.WriteLine(msg);
					Logger.Log(msg + e.StackTrace);
					base.EntityErrorList.Add(win);
				}
			}
			return -1;
		}

		/// <summary>
		/// Each CreateImage call reads Raytracer.Data right after its own trace, because the next
		/// trace overwrites that data. Sloped faces are traced but produce no image.
		/// </summary>
		private void CalcWindow(Window win, string id)
		{
			Bitmap bmpEx = null;
			Bitmap bmpPr = null;
			Bitmap bmpSkyIncluded = null;
			Bitmap bmpSunpathHeader = null;
			base.Raytracer.SkyIllum = calcHelper.skyIllums[SkyIlluminanceFactory.GetByCalcType(base.CalcType, base.SkyDistribution, win.Face.Normal)];

			if (calcHelper.hasEx)
			{
				this.CalcWindow(win, GROUPS.EXISTING, null);
				if (calcHelper.WithImage && !win.Face.IsSlope())
					bmpEx = calcHelper.imageHelper.CreateImage(base.Raytracer.Data, base.Raytracer.BackgroundData, base.Raytracer.Backcolor, false, PixelFormat.Format32bppArgb, calcHelper.hasEx && calcHelper.hasPr, true);
			}

			if (calcHelper.hasPr)
			{
				this.CalcWindow(win, GROUPS.PROPOSED, null);
				if (calcHelper.WithImage && !win.Face.IsSlope())
					bmpPr = calcHelper.imageHelper.CreateImage(base.Raytracer.Data, base.Raytracer.BackgroundData, base.Raytracer.Backcolor, false, PixelFormat.Format32bppArgb, false, true);
			}

			//for image
			if (calcHelper.WithImage && !win.Face.IsSlope())
			{
				// Overlay the images
				if (calcHelper.hasEx && calcHelper.hasPr)
					bmpSkyIncluded = calcHelper.imageHelper.Merge(bmpPr, bmpEx, calcHelper.imageTransparency);
				else if (!calcHelper.hasEx)
					bmpSkyIncluded = bmpPr;
				else if (!calcHelper.hasPr)
					bmpSkyIncluded = bmpEx;

				//draw drooplines in raster image
				Bitmap bmpOverlay = bmpSkyIncluded;
				// bmpOverlay keeps the bitmap from before the drooplines so that both it and the
				// returned bitmap get disposed. With only one group, it is the same object as
				// bmpEx or bmpPr.
				bmpSkyIncluded = calcHelper.DrawDrooplinesAndMergeBackground(bmpSkyIncluded, base.Raytracer.SkyIllum.DiagramType);

				#region SunpathHeaderOrLegend
				if (isDefaultdates)
				{
					bmpSunpathHeader = calcHelper.imageHelper.DrawSunpathHeader(base.ModelName, win.UniqueId, calcHelper.SunLocation.Location, calcHelper.SunLocation.Latitude, calcHelper.SunLocation.Longitude);
					headerHeight = bmpSunpathHeader.Height;
				}
				else
				{
					bmpSunpathHeader = calcHelper.imageHelper.DrawLegend(calcHelper.SunLocation.SunpathColors, calcHelper.SunLocation.SunpathMonths, DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Color.TextFormat, false);
					// Rotate180FlipX is equivalent to a vertical flip of the legend before it is
					// combined.
					bmpSunpathHeader.RotateFlip(RotateFlipType.Rotate180FlipX);
				}

				//combine image: header-SunpathImage
				List<Bitmap> bmps = new List<Bitmap>(2);
				bmps.Add(bmpSkyIncluded);
				bmps.Add(bmpSunpathHeader);
				// DrawSunPath draws on the combined bitmap, so its pixel coordinates include the
				// header offset.
				using (Bitmap bmp = ImageHelper.Combine(bmps, true, isDefaultdates))
				{
					this.DrawSunPath(bmp, win.Face.Normal.Angle2D);
					string bmpFileName = Path.Combine(calcHelper.diagramDir, string.Format("{0}.{1}", id, calcHelper.imgFormat));
					bmp.Save(bmpFileName, calcHelper.imgFormat);
				}
				if (bmpEx != null) bmpEx.Dispose();
				if (bmpPr != null) bmpPr.Dispose();
				if (bmpOverlay != null) bmpOverlay.Dispose();
				if (bmpSkyIncluded != null) bmpSkyIncluded.Dispose();
				if (bmpSunpathHeader != null) bmpSunpathHeader.Dispose();
				#endregion
			}
		}

		private void DrawSunPath(Bitmap bmp, double normalAngle)
		{
			// The visible azimuth range spans HALFPI on each side of the shifted normal angle;
			// GetSunpathDots drops dots outside this half of the sky.
			double zeroAngle = Helper.ShiftZeroAndNormalize(normalAngle, 4.71238898038469, Constants.PI2);
			double startAngle = zeroAngle - Constants.HALFPI;
			double endAngle = zeroAngle + Constants.HALFPI;

			startAngle = Helper.Normalize(startAngle, Constants.PI2);
			endAngle = Helper.Normalize(endAngle, Constants.PI2);

			List<SunDot> suns = calcHelper.SunLocation.GetSunpathDots(sunpathDots, startAngle, endAngle);
			if (suns.HasNoElement()) return;

			Pen pen = new Pen(Brushes.Yellow, 5);
			// There are 24 hour pairs: the even slot holds the highest point on screen (smallest
			// Y) for an hour and the odd slot the lowest. The extreme starting values let the
			// first dot of each hour win both slots.
			PointF[] srtLimitPixels = new PointF[48];
			for (int i = 0; i < srtLimitPixels.Length; i += 2)
			{
				srtLimitPixels[i].Y = float.MaxValue;
				srtLimitPixels[i + 1].Y = float.MinValue;
			}

			using (Graphics gra = Graphics.FromImage(bmp))
			{
				Font font = new Font("Arial", 10, FontStyle.Bold);
				foreach (SunDot dot in suns)
				{
					//filter value
					if (dot.Va < 0)
						continue;

					double sunAngle = Helper.ShiftZeroAndNormalize(dot.Ha, 4.71238898038469, Constants.PI2);
					// The sun azimuth is made relative to the window normal before it is mapped to
					// an X pixel.
					sunAngle = normalAngle - sunAngle;
					float sunX = (float)base.Raytracer.SkyIllum.CalcBriroliaX(sunAngle);
					float sunY = (float)base.Raytracer.SkyIllum.CalcBriroliaY(dot.Va);
					// CalcBriroliaY measures from the bottom, while bitmap Y grows downward; the
					// header height is added because the header sits above the sky image in the
					// combined bitmap.
					sunY = base.Raytracer.Height + headerHeight - sunY;
					// In default mode, on-the-hour dots are labelled at once. In custom mode, only
					// the extremes are recorded, so each hour gets at most two labels instead of
					// one per day.
					if (dot.Min == 0)
					{
						if (isDefaultdates)
						{
							pen.Color = System.Drawing.Color.Yellow;
							gra.DrawString(string.Format("{0}:00", dot.Hour), font, Brushes.Black, sunX - 15.5f, sunY - 25.5f);
						}
						else
						{
							pen.Color = calcHelper.SunLocation.GetSunpathColor(dot.SolarTime);
							// SolarTime.Hour ranges from 0 to 23, so Hour*2 and Hour*2+1 stay
							// within the 48 slots.
							if (sunY < srtLimitPixels[dot.SolarTime.Hour * 2].Y)
							{
								srtLimitPixels[dot.SolarTime.Hour * 2].X = sunX;
								srtLimitPixels[dot.SolarTime.Hour * 2].Y = sunY;
							}

							if (sunY > srtLimitPixels[dot.SolarTime.Hour * 2 + 1].Y)
							{
								srtLimitPixels[dot.SolarTime.Hour * 2 + 1].X = sunX;
								srtLimitPixels[dot.SolarTime.Hour * 2 + 1].Y = sunY;
							}
						}


						//big circle, per 1 hour
						pen.Width = 5;
						// The ellipse is offset by half its size so that it is centred on the sun
						// point.
						gra.DrawEllipse(pen, sunX - 2.5f, sunY - 2.5f, 5, 5);
					}
					else if (dot.Min == 30)
					{
						//middle circle, per 30 minutes(0.5 hour)
						pen.Color = System.Drawing.Color.Black;
						pen.Width = 3;
						gra.DrawEllipse(pen, sunX - 0.5f, sunY - 0.5f, 2.5f, 2.5f);
					}
					else
					{
						//small circle, per 5 minutes
						pen.Color = System.Drawing.Color.YellowGreen;
						pen.Width = 2.5f;
						gra.DrawEllipse(pen, sunX - 0.5f, sunY - 0.5f, 2f, 2f);
					}
				}

				if (!isDefaultdates)
				{
					// Slots never updated keep MaxValue or MinValue and fail the bounds checks, so
					// hours with no dots get no label. For example, hour 12 seen at Y=120 and
					// Y=300 is labelled at both points.
					for (int i = 0; i < srtLimitPixels.Length; i += 2)
					{
						PointF hrStartCoor = srtLimitPixels[i];
						PointF hrSEndCoor = srtLimitPixels[i + 1];

						if (hrStartCoor.Y >= 0 && hrStartCoor.Y < bmp.Height)
							gra.DrawString(string.Format("{0}:00", i / 2), font, Brushes.Black, hrStartCoor.X - 15.5f, hrStartCoor.Y - 25.5f);

						if (hrSEndCoor.Y >= 0 && hrSEndCoor.Y < bmp.Height)
							gra.DrawString(string.Format("{0}:00", i / 2), font, Brushes.Black, hrSEndCoor.X - 15.5f, hrSEndCoor.Y - 25.5f);
					}
				}

				// The pen and font are disposed inside the using block, before the Graphics object
				// is released.
				pen.Dispose();
				font.Dispose();
			}
		}
	}
}

/*
 * Exposes the settings of a CalculationModel as bindable properties for a calculation settings
 * view. Every getter reads straight from _calculation, and every setter writes to it first, then
 * calls Changed with its own name through nameof, so renaming a property keeps the notification
 * name in step. Nothing is cached, converted or checked in between, and Changed is called even
 * when the new value equals the old one.
 */
using System;
using ZENVELOR.WPFControls.Model.ApplicationSettings;

namespace ZENVELOR.WPFControls.ViewModel.ApplicationSettings
{
	public class CalculationViewModel : ViewModelBase
	{
		#region Variable?

		/// <summary>
		/// The single store behind every property; it has to be set before any property is read or
		/// written, or each accessor throws a NullReferenceException.
		/// </summary>
		CalculationModel _calculation;
		#endregion Variable?


		#region members
		public bool CreateBriroliaVscAdf
		{
			get
			{
				return _calculation.CreateBriroliaVscAdf;
			}
			set
			{
				_calculation.CreateBriroliaVscAdf = value;
				Changed(nameof(CreateBriroliaVscAdf));
			}
		}

		public bool CreateBriroliaApsh
		{
			get
			{
				return _calculation.CreateBriroliaApsh;
			}
			set
			{
				_calculation.CreateBriroliaApsh = value;
				Changed(nameof(CreateBriroliaApsh));
			}
		}

		public bool ShadingRay
		{
			get
			{
				return _calculation.ShadingRay;
			}
			set
			{
				_calculation.ShadingRay = value;
				Changed(nameof(ShadingRay));
			}
		}

		public string RenderingMethod
		{
			get
			{
				return _calculation.RenderingMethod;
			}
			set
			{
				_calculation.RenderingMethod = value;
				Changed(nameof(RenderingMethod));
			}
		}

		/// <summary>
		/// Numeric values pass through unclamped, so a TdrDelay of -5 reaches the model as -5.
		/// </summary>
		public int TdrDelay
		{
			get
			{
				return _calculation.TdrDelay;
			}
			set
			{
				_calculation.TdrDelay = value;
				Changed(nameof(TdrDelay));
			}
		}

		public int RaytracingIteration
		{
			get
			{
				return _calculation.RaytracingIteration;
			}
			set
			{
				_calculation.RaytracingIteration = value;
				Changed(nameof(RaytracingIteration));
			}
		}

		public int IndirectBounces
		{
			get
			{
				return _calculation.IndirectBounces;
			}
			set
			{
				_calculation.IndirectBounces = value;
				Changed(nameof(IndirectBounces));
			}
		}

		/// <summary>
		/// Setting this flag raises a notification for its own name only; RaytracingIteration and
		/// IndirectBounces are not announced again and keep their stored values.
		/// </summary>
		public bool RaytracingDefault
		{
			get
			{
				return _calculation.RaytracingDefault;
			}
			set
			{
				_calculation.RaytracingDefault = value;
				Changed(nameof(RaytracingDefault));
			}
		}


		/// <summary>
		/// UseDefaultLW and CustomLW are stored apart; switching to the default leaves the CustomLW
		/// value untouched in the model.
		/// </summary>
		public bool UseDefaultLW
		{
			get
			{
				return _calculation.UseDefaultLW;
			}
			set
			{
				_calculation.UseDefaultLW = value;
				Changed(nameof(UseDefaultLW));
			}
		}

		public double CustomLW
		{
			get
			{
				return _calculation.CustomLW;
			}
			set
			{
				_calculation.CustomLW = value;
				Changed(nameof(CustomLW));
			}
		}


		/// <summary>
		/// A double stored as given, so a step of 7.5 stays 7.5 with no rounding to whole degrees.
		/// </summary>
		public double SkyDegStep
		{
			get
			{
				return _calculation.SkyDegStep;
			}
			set
			{
				_calculation.SkyDegStep = value;
				Changed(nameof(SkyDegStep));
			}
		}

		/// <summary>
		/// The default-dates flag and both dates are independent; no check ties the start to the
		/// end, so a start later than the end is stored as given.
		/// </summary>
		public bool SunpathDefaultDates
		{
			get
			{
				return _calculation.SunpathDefaultDates;
			}
			set
			{
				_calculation.SunpathDefaultDates = value;
				Changed(nameof(SunpathDefaultDates));
			}
		}

		public DateTime SunpathStartDate
		{
			get
			{
				return _calculation.SunpathStartDate;
			}
			set
			{
				_calculation.SunpathStartDate = value;
				Changed(nameof(SunpathStartDate));
			}
		}

		public DateTime SunpathEndDate
		{
			get
			{
				return _calculation.SunpathEndDate;
			}
			set
			{
				_calculation.SunpathEndDate = value;
				Changed(nameof(SunpathEndDate));
			}
		}

		public int SunpathMinInterval
		{
			get
			{
				return _calculation.SunpathMinInterval;
			}
			set
			{
				_calculation.SunpathMinInterval = value;
				Changed(nameof(SunpathMinInterval));
			}
		}

		public bool UpdateNotify
		{
			get
			{
				return _calculation.UpdateNotify;
			}
			set
			{
				_calculation.UpdateNotify = value;
				Changed(nameof(UpdateNotify));
			}
		}

		public bool DisplayAmenityText
		{
			get
			{
				return _calculation.DisplayAmenityText;
			}
			set
			{
				_calculation.DisplayAmenityText = value;
				Changed(nameof(DisplayAmenityText));
			}
		}


		public bool DisplayHighplot
		{
			get
			{
				return _calculation.DisplayHighplot;
			}
			set
			{
				_calculation.DisplayHighplot = value;
				Changed(nameof(DisplayHighplot));
			}
		}

		public bool DisplaySensorPointsText
		{
			get
			{
				return _calculation.DisplaySensorPointsText;
			}
			set
			{
				_calculation.DisplaySensorPointsText = value;
				Changed(nameof(DisplaySensorPointsText));
			}
		}

		public bool ExportAmentiyColor
		{
			get
			{
				return _calculation.ExportAmentiyColor;
			}
			set
			{
				_calculation.ExportAmentiyColor = value;
				Changed(nameof(ExportAmentiyColor));
			}
		}

		public bool ShowDialogs
		{
			get
			{
				return _calculation.ShowDialogs;
			}
			set
			{
				_calculation.ShowDialogs = value;
				Changed(nameof(ShowDialogs));
			}
		}

		public bool UpdateLabels
		{
			get
			{
				return _calculation.UpdateLabels;
			}
			set
			{
				_calculation.UpdateLabels = value;
				Changed(nameof(UpdateLabels));
			}
		}

		public bool UpdateSolid
		{
			get
			{
				return _calculation.UpdateSolid;
			}
			set
			{
				_calculation.UpdateSolid = value;
				Changed(nameof(UpdateSolid));
			}
		}

		#endregion members
	}
}

/*
 * Exposes a ReportModel's report options as bindable properties; each getter reads from _report
 * and each setter writes to it, then calls Changed with its own name via nameof.
 */
using System.Collections.Generic;
using ZENVELOR.WPFControls.Model.ApplicationSettings;


namespace ZENVELOR.WPFControls.ViewModel.ApplicationSettings
{
	public class ReportViewModel : ViewModelBase
	{
		/// <summary>
		/// Backing model for every property; while it is unset, each accessor throws a
		/// NullReferenceException.
		/// </summary>
		ReportModel _report;

		#region members

		public string Regulation
		{
			get
			{
				return _report.Regulation;
			}
			set
			{
				_report.Regulation = value;
				Changed(nameof(Regulation));
			}
		}

		public string Calculation
		{
			get
			{
				return _report.Calculation;
			}
			set
			{
				_report.Calculation = value;
				Changed(nameof(Calculation));
			}
		}

		public string ComapnyName
		{
			get
			{
				return _report.ComapnyName;
			}
			set
			{
				_report.ComapnyName = value;
				Changed(nameof(ComapnyName));
			}
		}

		public string ImagePath
		{
			get
			{
				return _report.ImagePath;
			}
			set
			{
				_report.ImagePath = value;
				Changed(nameof(ImagePath));
			}
		}

		public string ReportProvider
		{
			get
			{
				return _report.ReportProvider;
			}
			set
			{
				_report.ReportProvider = value;
				Changed(nameof(ReportProvider));
			}
		}

		public bool IsCSVReport
		{
			get
			{
				return _report.IsCSVReport;

			}
			set

			{
				_report.IsCSVReport = value;
				Changed(nameof(IsCSVReport));
			}
		}

		/// <summary>
		/// Passed through unclamped, so 12 or -1 reaches the model as given.
		/// </summary>
		public int DecimalPlace
		{
			get
			{
				return _report.DecimalPlace;
			}
			set
			{
				_report.DecimalPlace = value;
				Changed(nameof(DecimalPlace));
			}
		}

		public bool IsCalculateRoomAPSH
		{
			get
			{
				return _report.IsCalculateRoomAPSH ;
			}
			set
			{
				_report.IsCalculateRoomAPSH = value;
				Changed(nameof(IsCalculateRoomAPSH));
			}
		}


		public string ADFCalculationFormula
		{
			get
			{
				return _report.ADFCalculationFormula;
			}
			set
			{
				_report.ADFCalculationFormula = value;
				Changed(nameof(ADFCalculationFormula));
			}
		}

		/// <summary>
		/// IsADFCorrection and ADFCalculationFormula are set independently; changing one raises no
		/// notification for the other.
		/// </summary>
		public bool IsADFCorrection
		{
			get
			{
				return _report.IsADFCorrection;
			}
			set
			{
				_report.IsADFCorrection = value;
				Changed(nameof(IsADFCorrection));
			}
		}

		/// <summary>
		/// The getter hands out whatever list the model returns; editing that list in place calls
		/// no Changed here, only assigning a whole list does.
		/// </summary>
		public List<int> ColumnVisibility
		{
			get
			{
				return _report.ColumnVisibility;
			}
			set
			{
				_report.ColumnVisibility = value;
				Changed(nameof(ColumnVisibility));
			}
		}

		#endregion members
	}
}

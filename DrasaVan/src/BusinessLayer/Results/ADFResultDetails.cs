/*
 * Holds one window's average daylight factor inputs and results and turns them into
 * spreadsheet-ready cell values. A caller first runs SetExcelFields to attach the Window and say
 * whether the row describes the lower or upper portion, then reads Name. That getter fills the
 * sky-component, clear-sky-angle and wall-area cell properties as a side effect, so Name must be
 * read before those properties in each row. Negative sky components or ADF values become the text
 * "N/R". The BS8206_2008 method replaces clear-sky angles with "N/A" and reports wall areas and
 * reflectances.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;

namespace DrasaVan.BusinessLayer.Results
{
	public class ADFResultDetails : ResultDetails
	{
		public double GlazedArea;

		public double ClearSkyAngleExisting;

		public double ClearSkyAngleProposed;

		public double TotalRoomSurfaceArea;

		public double AverageSurfaceReflectance;

		public bool MeetsTALDETECCriteria;

		public double SCExisting;

		public double SCProposed;

		public Helper.ADFCalculationMethod AdfCalculationMethod;

		public bool AreaWeightedReflectance;

		public double WallAreaBelowCentreOfWindow;

		public double WallAreaAboveCentreOfWindow;

		public double FloorWallReflectance;

		public double CeilingWallReflectance;

		public double GlazedAreaBelow;

		public double BelowWPFactor;

		public double ClearSkyAngleExistingBelow;

		public double ClearSkyAngleProposedBelow;

		public double SCExistingBelow;

		public double SCProposedBelow;

		public double ADFExistingBelow;

		public double ADFProposedBelow;

		public double WallAreaBelowCentreOfWindowBelow;

		public double WallAreaAboveCentreOfWindowBelow;

		public double FloorWallReflectanceBelow;

		public double CeilingWallReflectanceBelow;

		public double RoomADFExisting;

		public double RoomADFProposed;

		public bool IsBelowWindow { get; set; }

		public bool IsUpperWindow { get; set; }

		public string[] ImageFilePath { get; set; }

		public Window Win { get; set; }

		public object ExistingSC { get; set; }

		public object ProposedSC { get; set; }

		public object ClearSkyAngleExistingExcel { get; set; }

		public object ClearSkyAngleProposedExcel { get; set; }

		/// <summary>
		/// Lower rows report the lower glazed area and upper rows the main one; a row flagged as
		/// neither yields null.
		/// </summary>
		public object GlazedAreaExcel
		{
			get
			{
				if (IsBelowWindow)
				{
					return GlazedAreaBelow;
				}
				if (IsUpperWindow)
				{
					return GlazedArea;
				}
				return null;
			}
		}

		public object WallAreaBelowCentreOfWindowExcel { get; private set; }

		public object WallAreaAboveCentreOfWindowExcel { get; private set; }

		public object FloorWallReflectanceExcel { get; private set; }

		public object CeilingWallReflectanceExcel { get; private set; }

		/// <summary>
		/// Gives the whole window area only when the window is split into a lower portion with
		/// glazing above, or when its face has curves; otherwise null.
		/// </summary>
		public object StructuralWindowArea
		{
			get
			{
				if ((Win.BelowArea > 0.0 && GlazedArea > 0.0) || (Win.Face.Curves != null && Win.Face.Curves.Count > 0))
				{
					return Win.Area;
				}
				return null;
			}
		}

		/// <summary>
		/// Reading this fills the row's cell values for the matching portion. With image paths, the
		/// lower row links to the first path with suffix -L. A split window's upper row links to
		/// the second path with suffix -U, and an unsplit window links to the first path with no
		/// suffix. Win must be set first, or the getter throws on the null reference.
		/// </summary>
		public string Name
		{
			get
			{
				if (IsBelowWindow)
				{
					FillDataForWindowBelow();
					if (ImageFilePath != null)
					{
						return $"=HYPERLINK(\"{ImageFilePath[0]}\", \"{Win.Name}-L\")";
					}
					return Win.Name;
				}
				FillDataForWindow();
				if (ImageFilePath != null)
				{
					if (Win.BelowArea > 0.0)
					{
						return $"=HYPERLINK(\"{ImageFilePath[1]}\", \"{Win.Name}-U\")";
					}
					return $"=HYPERLINK(\"{ImageFilePath[0]}\", \"{Win.Name}\")";
				}
				return Win.Name;
			}
		}

		public void SetExcelFields(bool isBelowWindow, bool isUpper, string[] imageFilePath, Window win)
		{
			IsBelowWindow = isBelowWindow;
			ImageFilePath = imageFilePath;
			Win = win;
			IsUpperWindow = isUpper;
		}

		/// <summary>
		/// Reads sky-component slots 4 and 5 for existing and proposed. A negative slot marks that
		/// scheme as not reported in both its angle cell and its sky-component cell.
		/// </summary>
		private void FillDataForWindowBelow()
		{
			if (Win.SkyComponents[4] < 0.0)
			{
				ClearSkyAngleExistingExcel = "N/R";
				ExistingSC = "N/R";
			}
			else
			{
				ClearSkyAngleExistingExcel = ClearSkyAngleExistingBelow;
				ExistingSC = Win.SkyComponents[4];
			}
			if (Win.SkyComponents[5] < 0.0)
			{
				ClearSkyAngleProposedExcel = "N/R";
				ProposedSC = "N/R";
			}
			else
			{
				ClearSkyAngleProposedExcel = ClearSkyAngleProposedBelow;
				ProposedSC = Win.SkyComponents[5];
			}
			// Under BS8206_2008 clear-sky angles do not apply and the entered wall areas and
			// reflectances are reported instead.
			if (AdfCalculationMethod == Helper.ADFCalculationMethod.BS8206_2008)
			{
				ClearSkyAngleExistingExcel = (ClearSkyAngleProposedExcel = "N/A");
				WallAreaBelowCentreOfWindowExcel = WallAreaBelowCentreOfWindowBelow;
				WallAreaAboveCentreOfWindowExcel = WallAreaAboveCentreOfWindowBelow;
				FloorWallReflectanceExcel = FloorWallReflectanceBelow;
				CeilingWallReflectanceExcel = CeilingWallReflectanceBelow;
			}
		}

		/// <summary>
		/// Mirrors the lower-portion fill but uses slots 6 and 7 and the upper-portion fields; it
		/// also resets BelowWPFactor to 1.0 each time it runs.
		/// </summary>
		private void FillDataForWindow()
		{
			BelowWPFactor = 1.0;
			if (Win.SkyComponents[6] < 0.0)
			{
				ClearSkyAngleExistingExcel = "N/R";
				ExistingSC = "N/R";
			}
			else
			{
				ClearSkyAngleExistingExcel = ClearSkyAngleExisting;
				ExistingSC = Win.SkyComponents[6];
			}
			if (Win.SkyComponents[7] < 0.0)
			{
				ClearSkyAngleProposedExcel = "N/R";
				ProposedSC = "N/R";
			}
			else
			{
				ClearSkyAngleProposedExcel = ClearSkyAngleProposed;
				ProposedSC = Win.SkyComponents[7];
			}
			if (AdfCalculationMethod == Helper.ADFCalculationMethod.BS8206_2008)
			{
				ClearSkyAngleExistingExcel = (ClearSkyAngleProposedExcel = "N/A");
				WallAreaBelowCentreOfWindowExcel = WallAreaBelowCentreOfWindow;
				WallAreaAboveCentreOfWindowExcel = WallAreaAboveCentreOfWindow;
				FloorWallReflectanceExcel = FloorWallReflectance;
				CeilingWallReflectanceExcel = CeilingWallReflectance;
			}
		}

		/// <summary>
		/// Picks the lower or main existing/proposed ADF, and a negative value gives "N/R".
		/// Otherwise the number itself is returned, except when AdfCalculationMethod is the enum's
		/// zero value; then the caller's formula string goes into the cell instead.
		/// </summary>
		public object GetADFValue(bool isExisting, bool isBelow, string formula)
		{
			double adfValue;
			if (isBelow)
			{
				adfValue = (isExisting ? ADFExistingBelow : ADFProposedBelow);
			}
			else
			{
				adfValue = (isExisting ? Existing : Proposed);
			}
			if (!(adfValue < 0.0))
			{
				if (AdfCalculationMethod != 0)
				{
					return adfValue;
				}
				return formula;
			}
			return "N/R";
		}
	}
}

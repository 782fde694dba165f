/*
 * Turns one ADF result into the cells of a report row, either for a window (whole, upper part or
 * below part) or for a room. Each constructor stores the result, room and window it receives; the
 * window constructor also builds the row name and calls one of two fill methods, which set the
 * sky-component, clear-sky-angle and wall fields once. Most getters then choose at read time
 * between a plain value, an "N/R" or "N/A" marker, and a spreadsheet formula from CellFormula
 * formatted with RowIndex. The same object can therefore yield values or formulas, depending on
 * what CellFormula holds when a getter is read.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
using System;

namespace SelteVel.DataSets
{
    public class ADFReportDataFields : WindowReportDataFields
    {
        DrasaVan.BusinessLayer.Results.ADFResultDetails adfRD;
        /// <summary>
        /// Set only by the constructor that takes a window; the window getters below read it
        /// directly.
        /// </summary>
        DrasaVan.DataAccessLayer.Framework.Window win;
        DrasaVan.DataAccessLayer.Framework.Room room;
        /// <summary>
        /// First and last rows that a room-level formula spans; they fill placeholders {0} and {1}
        /// in RoomADFExisting and RoomADFProposed.
        /// </summary>
        public int RoomStartIndex = 0;
        public int RoomEndIndex = 0;

        bool taldetecExcludeWindowArea = false;
        /// <summary>
        /// Defaults to TALDETEC_1987. It stays at that default when a constructor gets no result,
        /// because only a non-null result overwrites it.
        /// </summary>
        Helper.ADFCalculationMethod adfMethod = Helper.ADFCalculationMethod.TALDETEC_1987;
        /// <summary>
        /// Chosen by the window constructor. isBelowWindow switches every getter to the "Below"
        /// result fields and to sky components 4 and 5; the other rows use 6 and 7.
        /// </summary>
        bool isBelowWindow = false;
        bool isUpperWindow = false;
        
        #region Worksheet_ClauseJVSub
        public override object Existing
        {
            get
            {
                // Upper and whole-window rows both take the non-below branch; isUpperWindow does
                // not affect this getter.
                if (isBelowWindow)
                {
                    // A negative sky component marks a value that was not calculated, so the cell
                    // reads "N/R" instead of a number or formula.
                    if (0.0 > win.SkyComponents[4])
                        return "N/R";

                    // A formula is only written for the TALDETEC_1987 method; any other method, or no
                    // formula, writes the computed value.
                    if (null == CellFormula || Helper.ADFCalculationMethod.TALDETEC_1987 != adfMethod)
                        return adfRD.ADFExistingBelow;
                    else
                        return string.Format(CellFormula, RowIndex);
                }

                if (0.0 > win.SkyComponents[6])
                    return "N/R";

                if (null == CellFormula || Helper.ADFCalculationMethod.TALDETEC_1987 != adfMethod)
                    return adfRD.Existing;
                else
                    return string.Format(CellFormula, RowIndex);
            }
        }

        public override object Proposed
        {
            get
            {
                // Mirrors Existing: index 5 guards the below-window proposed value and index 7
                // guards the main one.
                if (isBelowWindow)
                {
                    if (0.0 > win.SkyComponents[5])
                        return "N/R";

                    if (null == CellFormula || Helper.ADFCalculationMethod.TALDETEC_1987 != adfMethod)
                        return adfRD.ADFProposedBelow;
                    else
                        return string.Format(CellFormula, RowIndex);
                }

                if (0.0 > win.SkyComponents[7])
                    return "N/R";

                if (null == CellFormula || Helper.ADFCalculationMethod.TALDETEC_1987 != adfMethod)
                    return adfRD.Proposed;
                else
                    return string.Format(CellFormula, RowIndex);
            }
        }
        public object GlazedArea
        {
            get
            {
                // Below and upper rows always get the plain value. Only a whole-window row can get
                // a formula, which receives the area itself as placeholder {1} next to the row as
                // {0}.
                if (isBelowWindow)
                    return adfRD.GlazedAreaBelow;

                if (isUpperWindow)
                    return adfRD.GlazedArea;

                if (null == CellFormula)
                    return adfRD.GlazedArea;
                else
                    return string.Format(CellFormula, RowIndex, adfRD.GlazedArea);
            }
        }
        /// <summary>
        /// These pass-throughs, like the other window reads, need the window constructor, because
        /// win is left unset otherwise.
        /// </summary>
        public double GlazingMultiplier
        {
            get { return win.GlazeMulitplier; }
        }
        public double GlassTransmittance
        {
            get { return win.GlazingTransmitance; }
        }
        public double MaintenanceFactor
        {
            get { return win.MaintenanceFactor; }
        }
        public object ClearSkyAngleExisting
        {
            get;
            private set;
        }
        public object ClearSkyAngleProposed
        {
            get;
            private set;
        }
        public object ExistingSC
        {
            get;
            private set;
        }
        public object ProposedSC
        {
            get;
            private set;
        }
        public string ADFMethod
        {
            get { return adfMethod.ToString(); }
        }
        public double FloorReflectance
        {
            get { return room.FloorReflectance; }
        }
        public double CeilingReflectance
        {
            get { return room.CeilingReflectance; }
        }
        public double WallReflectance
        {
            get { return room.WallReflectance; }
        }
        public bool AreaWeightedAvgReflectance
        {
            get { return room.AreaWeightedAvgReflectance; }
        }
        public double CeilingHeight
        {
            get { return room.CeilingHeight; }
        }
        public double RoomPerimeter
        {
            get { return room.Face.Primeter; }
        }
        public double RoomArea
        {
            get { return room.Face.Area; }
        }
        public bool TALDETECExcludeWindowArea
        {
            get { return taldetecExcludeWindowArea; }
        }
        public object WallAreaBelowCentreOfWindow
        {
            get;
            private set;
        }
        public object WallAreaAboveCentreOfWindow
        {
            get;
            private set;
        }
        public object FloorWallReflectance
        {
            get;
            private set;
        }
        public object CeilingWallReflectance
        {
            get;
            private set;
        }
        /// <summary>
        /// Returns the same room value as RequiredADF below.
        /// </summary>
        public double RequiredValue
        {
            get { return room.RequiredADF; }
        }
        public double WidowWidth
        {
            get { return win.Width; }
        }
        public double WindowHeight
        {
            get { return win.Height; }
        }
        public double BelowWPFactor
        {
            get;
            private set;
        }
        #endregion

        public double RequiredADF
        {
            get { return room.RequiredADF; }
        }
        public object RoomADFExisting
        {
            get
            {
                // With a formula the room total spans RoomStartIndex to RoomEndIndex, for example
                // "{0}" and "{1}" becoming rows 5 and 9, rather than one row.
                if (null != CellFormula)
                    return string.Format(CellFormula, this.RoomStartIndex, this.RoomEndIndex);

                // A room none of whose windows was calculated (-1) reads "N/R", as its window cells do.
                return adfRD.RoomADFExisting < 0 ? (object)"N/R" : adfRD.RoomADFExisting;
            }
        }
        public object RoomADFProposed
        {
            get
            {
                if (null != CellFormula)
                    return string.Format(CellFormula, this.RoomStartIndex, this.RoomEndIndex);

                return adfRD.RoomADFProposed < 0 ? (object)"N/R" : adfRD.RoomADFProposed;
            }
        }
        public override object Ratio
        {
            get
            {
                // A formula overrides the base ratio; otherwise the base class decides the value.
                if (null != CellFormula)
                    return string.Format(CellFormula, RowIndex);

                return base.Ratio;
            }
        }
        public object RoomLoss
        {
            get
            {
                // The loss is only meaningful when both room values were calculated. For example,
                // existing 3.0 and proposed 2.4 give a loss of 0.6.
                if (0.0 > adfRD.RoomADFExisting || 0.0 > adfRD.RoomADFProposed)
                    return "N/A";

                return adfRD.RoomADFExisting - adfRD.RoomADFProposed;
            }
        }
        
        public object RoomLossPercentage
        {
            get
            {
                if (0.0 > adfRD.RoomADFExisting || 0.0 > adfRD.RoomADFProposed)
                    return "N/A";

                // The loss is divided by the existing value through Helper.GetExcelSafeRatio,
                // which receives the raw difference and the existing ADF.
                return Helper.GetExcelSafeRatio(adfRD.RoomADFExisting - adfRD.RoomADFProposed, adfRD.RoomADFExisting);
            }
        }
        public object RoomLossPercentage100
        {
            get
            {
                if (0.0 > adfRD.RoomADFExisting || 0.0 > adfRD.RoomADFProposed)
                    return "N/A";

                return Helper.GetExcelSafeRatio100(adfRD.RoomADFExisting - adfRD.RoomADFProposed, adfRD.RoomADFExisting);
            }
        }
        public override string YesOrNoText
        {
            get
            {                
                // As with Ratio, a formula takes priority over the base class's computed text.
                if (null != CellFormula)
                    return string.Format(CellFormula, RowIndex);

                return base.YesOrNoText;
            }
        }

        public object YesOrNoText3
        {
            get
            {
                if (0.0 > adfRD.RoomADFExisting || 0.0 > adfRD.RoomADFProposed)
                    return "N/A";

                // "Yes" when the proposed value meets the requirement, or when the room already
                // fell short before. With a requirement of 2.0, existing 2.5 and proposed 1.8 give
                // "No", while existing 1.5 and proposed 1.2 give "Yes".
                if (adfRD.RoomADFProposed >= room.RequiredADF || adfRD.RoomADFExisting < room.RequiredADF)
                    return "Yes";

                return "No";
            }
        }

        #region Worksheet_ClauseJVColunm
        public object AvgSurfaceRefl
        {
            get
            {
                if (Helper.ADFCalculationMethod.TALDETEC_1987 == adfMethod)
                {
                    // With TALDETEC, when the window area is excluded and reflectance is
                    // area-weighted, the computed value is written even if a formula is present.
                    if (taldetecExcludeWindowArea && adfRD.AreaWeightedReflectance)
                        return adfRD.AverageSurfaceReflectance;

                    if (null == CellFormula)
                        return adfRD.AverageSurfaceReflectance;
                    else
                        return string.Format(CellFormula, RowIndex);
                }

                // Methods other than TALDETEC_1987 never get a formula for this cell.
                return adfRD.AverageSurfaceReflectance;
            }
        }
        public object RoomSurfaceArea
        {
            get
            {
                if (Helper.ADFCalculationMethod.TALDETEC_1987 == adfMethod)
                {
                    // An overridden surface area is written as the stored value instead of a
                    // formula.
                    if (room.OverideSurfArea)
                        return adfRD.TotalRoomSurfaceArea;

                    if (null == CellFormula)
                        return adfRD.TotalRoomSurfaceArea;
                    else
                        return string.Format(CellFormula, RowIndex);
                }

                return adfRD.TotalRoomSurfaceArea;
            }
        }
        public object StructuralWindowArea
        {
            get
            {
                // A window with both a below part and positive glazed area, or a face with curves,
                // reports its stored area. Otherwise the cell is a formula, or null when there is
                // none.
                if ((win.BelowArea > 0 && adfRD.GlazedArea > 0 ) || (( null != win.Face.Curves) && (win.Face.Curves.Count > 0)))
                    return win.Area;

                if (null == CellFormula)
                    return null;
                else
                    return string.Format(CellFormula, RowIndex);
            }
        }
        #endregion

        private void FillDataForWindowBelow()
        {
            if (null == adfRD)
                return;
                                                
            // Below rows take their working-plane factor from the result, while FillDataForWindow
            // fixes it at 1.0.
            BelowWPFactor = adfRD.BelowWPFactor;

            if (0.0 > win.SkyComponents[4])
            {
                // The angle and the sky component share one marker, so both cells read "N/R"
                // together.
                ClearSkyAngleExisting = ExistingSC = "N/R";
            }
            else
            {
                ClearSkyAngleExisting = adfRD.ClearSkyAngleExistingBelow;
                ExistingSC = win.SkyComponents[4];
            }

            if (0.0 > win.SkyComponents[5])
            {
                ClearSkyAngleProposed = ProposedSC = "N/R";
            }
            else
            {
                ClearSkyAngleProposed = adfRD.ClearSkyAngleProposedBelow;
                ProposedSC = win.SkyComponents[5];
            }

            // With the BS8206_2008 method, clear-sky angles do not apply and are replaced by "N/A";
            // the wall-area and reflectance fields are filled only for this method and otherwise
            // stay null.
            if (Helper.ADFCalculationMethod.BS8206_2008 == adfMethod)
            {
                // This overwrites any "N/R" on the angles, but ExistingSC and ProposedSC keep
                // their "N/R". For example, a negative index 4 under BS8206_2008 leaves ExistingSC
                // "N/R" and the angle "N/A".
                ClearSkyAngleExisting = ClearSkyAngleProposed = "N/A";
                WallAreaBelowCentreOfWindow = adfRD.WallAreaBelowCentreOfWindowBelow;
                WallAreaAboveCentreOfWindow = adfRD.WallAreaAboveCentreOfWindowBelow;
                FloorWallReflectance = adfRD.FloorWallReflectanceBelow;
                CeilingWallReflectance = adfRD.CeilingWallReflectanceBelow;
            }
        }
        /// <summary>
        /// Same steps as FillDataForWindowBelow, but reads sky components 6 and 7 and the
        /// non-"Below" result fields. The constructor calls exactly one of the two fill methods.
        /// </summary>
        private void FillDataForWindow()
        {
            if (null == adfRD)
                return;
                        
            BelowWPFactor = 1.0;

            if (0.0 > win.SkyComponents[6])
            {
                ClearSkyAngleExisting = ExistingSC = "N/R";
            }
            else
            {
                ClearSkyAngleExisting = adfRD.ClearSkyAngleExisting;
                ExistingSC = win.SkyComponents[6];
            }

            if (0.0 > win.SkyComponents[7])
            {
                ClearSkyAngleProposed = ProposedSC = "N/R";
            }
            else
            {
                ClearSkyAngleProposed = adfRD.ClearSkyAngleProposed;
                ProposedSC = win.SkyComponents[7];
            }
            
            // As in the below case, this method replaces the clear-sky angles with "N/A" and is
            // the only one that fills the wall-area and reflectance fields.
            if ( Helper.ADFCalculationMethod.BS8206_2008 == adfMethod)
            {
                ClearSkyAngleExisting = ClearSkyAngleProposed = "N/A";
                WallAreaBelowCentreOfWindow = adfRD.WallAreaBelowCentreOfWindow;
                WallAreaAboveCentreOfWindow = adfRD.WallAreaAboveCentreOfWindow ;
                FloorWallReflectance = adfRD.FloorWallReflectance;
                CeilingWallReflectance = adfRD.CeilingWallReflectance;
            }
        }

        /// <summary>
        /// Room-level row: no result or window is stored, and only the row span for the room
        /// formulas is recorded.
        /// </summary>
        public ADFReportDataFields(DrasaVan.DataAccessLayer.Framework.Room r, int rowIndex, int startIndx, int endIndx)
            : base(null, null)
        {
            room = r;
            RowIndex = rowIndex;
            RoomStartIndex = startIndx;
            RoomEndIndex = endIndx;
        }

        /// <summary>
        /// Room-result row without a window. The method is taken from the result only when the
        /// result is not null.
        /// </summary>
        public ADFReportDataFields(DrasaVan.BusinessLayer.Results.ADFResultDetails rd, DrasaVan.DataAccessLayer.Framework.Room r, int rowIndex)
            : base(rd, null)
        {
            room = r;
            adfRD = rd;
            RowIndex = rowIndex;
            if (null != rd)
                adfMethod = rd.AdfCalculationMethod;
        }

        /// <summary>
        /// Window row. imageFilePath, when given, needs index 0, plus index 1 for a window whose
        /// below area is positive.
        /// </summary>
        public ADFReportDataFields(DrasaVan.BusinessLayer.Results.ADFResultDetails rd, DrasaVan.DataAccessLayer.Framework.Room r, DrasaVan.DataAccessLayer.Framework.Window w,
            string[] imageFilePath, int rowIndex, bool taldetecExcludeWindowArea, bool isBelowWindow, bool isUpperWindow)
            : base(rd, w)
        {
            this.adfRD = rd;
            this.room = r;
            this.win = w;
            if (null != r)
            {
                this.FloorName = r.FloorName;
                // The room description fills both RoomAttribute and Attribute.
                this.RoomAttribute = this.Attribute = r.Description;
            }
            
            this.RowIndex = rowIndex;
            this.taldetecExcludeWindowArea = taldetecExcludeWindowArea;
            this.adfMethod = rd.AdfCalculationMethod;
            this.isBelowWindow = isBelowWindow;
            this.isUpperWindow = isUpperWindow;

            if (isBelowWindow)
            {
                // A below row links to image 0 and gets the suffix "-L", for example
                // =HYPERLINK("a.png", "W1-L").
                if (null != imageFilePath)
                    this.Name = string.Format("=HYPERLINK(\"{0}\", \"{1}-L\")", imageFilePath[0],win.Name);
                else
                    this.Name = win.Name;

                FillDataForWindowBelow();
            }
            else
            {
                if (null != imageFilePath)
                {
                    // When the window has a below part, the upper row links to image 1 with "-U".
                    // A window without one links to image 0 under its plain name.
                    if (0 < win.BelowArea)
                        this.Name = string.Format("=HYPERLINK(\"{0}\", \"{1}-U\")", imageFilePath[1], win.Name);
                    else
                        this.Name = string.Format("=HYPERLINK(\"{0}\", \"{1}\")", imageFilePath[0], win.Name);
                }
                else
                    this.Name = win.Name;

                // The fields set here are fixed for the object's life; later changes to the window
                // are not reflected in them.
                FillDataForWindow();
            }
        }
    }
}

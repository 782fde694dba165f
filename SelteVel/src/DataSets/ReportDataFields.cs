using BridaNex;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;

namespace SelteVel.DataSets
{
    /// <summary>
    /// One row of a template-bound report: TemplateCell reads these members by name. When the
    /// template cell holds a formula, CellFormula is set before the member is read and members
    /// that support it return the formula for RowIndex instead of the value.
    /// </summary>
    public abstract class ReportDataFields
    {
        protected ResultDetails resultDetails;
        public string CellFormula;
        public int RowIndex;
        public string Name;
        public string FloorName;
        public string RoomAttribute;
        public string Attribute;
        public string PropertyType;

        protected ReportDataFields(ResultDetails rd)
        {
            resultDetails = rd;
        }

        public virtual string RoomType => resultDetails?.RoomType;

        /// <summary>Negative results are not required (not calculated), written "N/R".</summary>
        public virtual object Existing => resultDetails == null || resultDetails.Existing < 0 ? "N/R" : (object)resultDetails.Existing;

        public virtual object Proposed => resultDetails == null || resultDetails.Proposed < 0 ? "N/R" : (object)resultDetails.Proposed;

        public virtual object Ratio => resultDetails == null || resultDetails.Ratio < 0 ? "N/A" : (object)resultDetails.Ratio;

        public virtual object Loss => HasBoth ? (object)(resultDetails.Existing - resultDetails.Proposed) : "N/A";

        public virtual object LossPercentage100 => HasBoth ? Helper.GetExcelSafeRatio100(resultDetails.Existing - resultDetails.Proposed, resultDetails.Existing) : "N/A";

        public virtual string YesOrNoText => resultDetails?.YesOrNoText;

        /// <summary>Pass or fail as "Yes"/"No"; "N/A" when the result was not computed.</summary>
        public virtual object YesOrNoText2
        {
            get
            {
                switch (resultDetails?.PassOrFail)
                {
                    case 1: return "Yes";
                    case 0: return "No";
                    default: return "N/A";
                }
            }
        }

        public string CalcDateTime => resultDetails?.CalcDateTime;
        public string Version => resultDetails?.Version;
        public string CalcMethod => resultDetails?.CalcMethod;

        private bool HasBoth => resultDetails != null && resultDetails.Existing >= 0 && resultDetails.Proposed >= 0;
    }

    /// <summary>A window row: the window's names go with the results.</summary>
    public class WindowReportDataFields : ReportDataFields
    {
        protected Window window;

        public WindowReportDataFields(ResultDetails rd, Window w) : base(rd)
        {
            window = w;
            if (w != null)
            {
                Name = w.Name;
                FloorName = w.FloorName;
                Attribute = w.Description;
            }
        }

        public string FloorRoomWindowName => window == null ? null : $"{window.FloorName} {window.Room?.Name} {window.Name}";
    }
}

/*
 * Builds the report rows for window and room results that template cells read by member name. Each
 * class wraps a result detail together with its window or room, and copies that object's names
 * into the base row fields. The PSH rows show "North" or a blank when the window or room faces
 * north. The DD and DF rows also keep their own typed result detail, which gives them access to
 * lit-area percentages and daylight-factor figures. Room rows and PSH window rows store the
 * RowIndex they are given.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;

namespace SelteVel.DataSets
{
    /// <summary>VSC of one window.</summary>
    public class VSCReportDataFields : WindowReportDataFields
    {
        public VSCReportDataFields(ResultDetails rd, Window w) : base(rd, w) { }
    }

    /// <summary>Annual or winter probable sunlight hours of one window; north-facing windows show "North".</summary>
    public class PSHReportDataFields : WindowReportDataFields
    {
        /// <summary>
        /// This is a public field, so it can change after construction; the overrides below read it
        /// again on every access.
        /// </summary>
        public bool IsNorthFacing;

        public PSHReportDataFields(ResultDetails rd, Window w, bool isNorthFacing, int rowIndex) : base(rd, w)
        {
            IsNorthFacing = isNorthFacing;
            RowIndex = rowIndex;
        }

        /// <summary>
        /// For a north-facing window both values read "North", and the loss and pass columns are
        /// blank. In every other case the base N/R and N/A handling applies.
        /// </summary>
        public override object Existing => IsNorthFacing ? "North" : base.Existing;
        public override object Proposed => IsNorthFacing ? "North" : base.Proposed;
        public override object LossPercentage100 => IsNorthFacing ? "" : base.LossPercentage100;
        public override object YesOrNoText2 => IsNorthFacing ? "" : base.YesOrNoText2;
    }

    /// <summary>A room row: the room's names and use go with the results.</summary>
    public abstract class RoomReportDataFields : ReportDataFields
    {
        protected Room room;

        /// <summary>
        /// The room's own type is used first; the result detail's type is used when the room or its
        /// RoomType is null.
        /// </summary>
        public override string RoomType => room?.RoomType ?? base.RoomType;

        protected RoomReportDataFields(ResultDetails rd, Room r, int rowIndex) : base(rd)
        {
            room = r;
            RowIndex = rowIndex;
            if (r != null)
            {
                Name = r.Name;
                FloorName = r.FloorName;
                // The description goes into both fields, so a template that uses either name shows
                // the same text.
                RoomAttribute = Attribute = r.Description;
                PropertyType = r.PropertyType;
            }
        }
    }

    /// <summary>Room probable sunlight hours; a room whose windows all face north shows "North".</summary>
    public class RoomPSHReportDataFields : RoomReportDataFields
    {
        public bool IsNorthFacing;

        public RoomPSHReportDataFields(ResultDetails rd, Room r, bool isNorthFacing, int rowIndex) : base(rd, r, rowIndex)
        {
            IsNorthFacing = isNorthFacing;
        }

        public override object Existing => IsNorthFacing ? "North" : base.Existing;
        public override object Proposed => IsNorthFacing ? "North" : base.Proposed;
        public override object LossPercentage100 => IsNorthFacing ? "" : base.LossPercentage100;
        public override object YesOrNoText2 => IsNorthFacing ? "" : base.YesOrNoText2;
    }

    /// <summary>Daylight distribution (lit area) of one room.</summary>
    public class DDReportDataFields : RoomReportDataFields
    {
        /// <summary>
        /// This is the same object that is passed to the base as resultDetails, kept here with its
        /// typed members; a null detail makes every percentage "N/R".
        /// </summary>
        private readonly DDResultDetails dd;

        public DDReportDataFields(DDResultDetails rd, Room r, int rowIndex) : base(rd, r, rowIndex)
        {
            dd = rd;
        }

        /// <summary>
        /// The stored value is multiplied by 100, so 0.85 becomes 85.
        /// </summary>
        public object PercentOfRoomEx100 => dd == null || dd.litAreaExPercent < 0 ? "N/R" : (object)(dd.litAreaExPercent * 100);
        public object PercentOfRoomPr100 => dd == null || dd.litAreaPrPercent < 0 ? "N/R" : (object)(dd.litAreaPrPercent * 100);
        /// <summary>
        /// Either side being negative gives "N/A". Otherwise an existing value of 0.8 and a
        /// proposed value of 0.6 pass the difference 0.2 and the base 0.8 to GetExcelSafeRatio100.
        /// </summary>
        public object PercentOfRoomLoss100 => dd == null || dd.litAreaExPercent < 0 || dd.litAreaPrPercent < 0 ? "N/A"
            : Helper.GetExcelSafeRatio100(dd.litAreaExPercent - dd.litAreaPrPercent, dd.litAreaExPercent);
    }

    /// <summary>Daylight factor (BREEAM / EN 17037) of one room.</summary>
    public class DFReportDataFields : RoomReportDataFields
    {
        private readonly DFResultDetails df;

        public DFReportDataFields(DFResultDetails rd, Room r, int rowIndex) : base(rd, r, rowIndex)
        {
            df = rd;
        }

        /// <summary>
        /// These pass-through members, like ReqADF and the AreaToComply members, have no N/R
        /// substitution and are null when df is null.
        /// </summary>
        public object RoomArea => df?.RoomArea;
        public object CalculationArea => df == null || df.CalculationArea < 0 ? "N/R" : (object)df.CalculationArea;
        public object MedianDF => df == null || df.MedianDf < 0 ? "N/R" : (object)df.MedianDf;
        /// <summary>
        /// Proposed reads the proposed lit area instead of resultDetails.Proposed, while Existing
        /// keeps the base behaviour.
        /// </summary>
        public override object Proposed => df == null || df.LitAreaPr < 0 ? "N/R" : (object)df.LitAreaPr;
        public object PercentOfRoomPr => df == null || df.PercentOfAreaPr < 0 ? "N/R" : (object)df.PercentOfAreaPr;
        public object ProposedMin => df == null || df.MinLitAreaPr < 0 ? "N/R" : (object)df.MinLitAreaPr;
        public object PercentOfRoomMinPr => df == null || df.PercentOfMinAreaPr < 0 ? "N/R" : (object)df.PercentOfMinAreaPr;
        public object ReqADF => df?.ReqADF;
        public object ReqMinADF => df?.ReqMinADF;
        public object AreaToComply => df?.AreaToComply;
        public object AreaToComplyMin => df?.AreaToComplyMin;
        public object Median_Diffuse_Hr_Lux => df == null || df.Median_Diffuse_Hr_Lux < 0 ? "N/R" : (object)df.Median_Diffuse_Hr_Lux;
    }
}

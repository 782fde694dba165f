// Stand-in for the AutoCAD host's table entity and table style (Autodesk.AutoCAD.DatabaseServices in
// acdbmgd): a grid of text cells with row heights, column widths, borders and merged ranges.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    [Flags] public enum RowType { Unknown = 0, DataRow = 1, TitleRow = 2, HeaderRow = 4 }
    public enum CellAlignment { TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6, BottomLeft = 7, BottomCenter = 8, BottomRight = 9 }
    public enum GridLineStyle { Single = 1, DoubleLine = 2 }

    public class TableStyle : DBObject
    {
        private readonly Dictionary<int, CellAlignment> alignment = new Dictionary<int, CellAlignment>();
        private readonly Dictionary<int, double> textHeight = new Dictionary<int, double>();
        public string Name { get; set; }
        public string Format { get; private set; }
        public void SetAlignment(CellAlignment align, int rowTypes) { alignment[rowTypes] = align; }
        public void SetTextHeight(double height, int rowTypes) { textHeight[rowTypes] = height; }
        public void SetFormat(string format, RowType rowTypes) { Format = format; }
    }

    public class CellBorder
    {
        public bool IsVisible { get; set; } = true;
        public GridLineStyle LineStyle { get; set; } = GridLineStyle.Single;
        public double DoubleLineSpacing { get; set; }
        public double Margin { get; set; }
    }

    public class CellBorders
    {
        public CellBorder Top { get; } = new CellBorder();
        public CellBorder Bottom { get; } = new CellBorder();
        public CellBorder Left { get; } = new CellBorder();
        public CellBorder Right { get; } = new CellBorder();
    }

    public class Cell
    {
        public string TextString { get; set; } = string.Empty;
        public Color BackgroundColor { get; set; }
        public CellBorders Borders { get; } = new CellBorders();
        public bool IsMerged { get; internal set; }
    }

    public class Row { public double Height { get; set; } }
    public class Column { public double Width { get; set; } }

    public class CellRange
    {
        public int TopRow { get; }
        public int LeftColumn { get; }
        public int BottomRow { get; }
        public int RightColumn { get; }
        private CellRange(int top, int left, int bottom, int right) { TopRow = top; LeftColumn = left; BottomRow = bottom; RightColumn = right; }
        public static CellRange Create(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn) => new CellRange(topRow, leftColumn, bottomRow, rightColumn);
    }

    /// <summary>A table at Position (its top-left corner); rows go down, columns go right.</summary>
    public class Table : BlockReference
    {
        private List<Row> rows = new List<Row>();
        private List<Column> columns = new List<Column>();
        private Cell[,] cells = new Cell[0, 0];
        private List<CellRange> merged = new List<CellRange>();

        public Table() : base(Point3d.Origin, ObjectId.Null) { }

        public ObjectId TableStyle { get; set; }
        public IList<Row> Rows => rows;
        public IList<Column> Columns => columns;
        public CellGrid Cells => new CellGrid(cells);
        /// <summary>Setting the width or height scales the columns or rows to it.</summary>
        public double Width { get => columns.Sum(c => c.Width); set { double w = Width; if (w > 0) foreach (var c in columns) c.Width *= value / w; } }
        public double Height { get => rows.Sum(r => r.Height); set { double h = Height; if (h > 0) foreach (var r in rows) r.Height *= value / h; } }

        public void SetSize(int rowCount, int columnCount)
        {
            rows = Enumerable.Range(0, rowCount).Select(_ => new Row { Height = 1 }).ToList();
            columns = Enumerable.Range(0, columnCount).Select(_ => new Column { Width = 5 }).ToList();
            cells = new Cell[rowCount, columnCount];
            for (int i = 0; i < rowCount; i++) for (int j = 0; j < columnCount; j++) cells[i, j] = new Cell();
        }

        public void SetColumnWidth(double width) { foreach (var c in columns) c.Width = width; }
        public void SetRowHeight(double height) { foreach (var r in rows) r.Height = height; }

        public void MergeCells(CellRange range)
        {
            merged.Add(range);
            for (int i = range.TopRow; i <= range.BottomRow; i++) for (int j = range.LeftColumn; j <= range.RightColumn; j++) cells[i, j].IsMerged = true;
        }

        public void UnmergeCells(Row row)
        {
            int r = rows.IndexOf(row);
            merged.RemoveAll(m => m.TopRow <= r && r <= m.BottomRow);
            for (int j = 0; j < columns.Count; j++) cells[r, j].IsMerged = false;
        }

        public void GenerateLayout() { }

        internal override IEnumerable<Point3d> ExtentPoints() => new[] { Position, Position + new Vector3d(Width, -Height, 0) };
        internal override void Transform(Matrix3d m) { Position = Position.TransformBy(m); }

        protected override void CloneLists()
        {
            base.CloneLists();
            var c = new Cell[cells.GetLength(0), cells.GetLength(1)];
            Array.Copy(cells, c, cells.Length);
            cells = c;
        }

        /// <summary>One line of text per cell.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            double y = Position.Y;
            for (int i = 0; i < rows.Count; i++)
            {
                double x = Position.X;
                for (int j = 0; j < columns.Count; j++)
                {
                    if (!string.IsNullOrEmpty(cells[i, j].TextString))
                        entitySet.Add(CopyPropertiesTo(new DBText { Position = new Point3d(x, y - rows[i].Height, Position.Z), Height = rows[i].Height * 0.5, TextString = cells[i, j].TextString }));
                    x += columns[j].Width;
                }
                y -= rows[i].Height;
            }
        }
    }

    public class CellGrid
    {
        private readonly Cell[,] cells;
        internal CellGrid(Cell[,] cells) { this.cells = cells; }
        public Cell this[int row, int column] => cells[row, column];
    }
}

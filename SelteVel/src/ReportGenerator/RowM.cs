/*
 * Holds one report row as a list of CellM plus a subtotal flag. Rows can be built from a header
 * map, where each cell takes the key as Name and ColumnInfo.Index as Index, or from a count of
 * blank cells. They can also be built from an existing cell list, which also builds the
 * column-name lookup GetCell needs, or by deep copy. AddCellContent writes by position and ignores
 * positions past the end. GetCell finds a cell by column name, and the indexer reads by position.
 */
using BridaNex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SelteVel.ReportGenerator
{
    //A Row Contains a List of Cells.
    [Serializable]
    public class RowM
    {
        public List<CellM> Cells;

        /// <summary>
        /// Maps a column's ColumnName to its position in Cells. It is built only by the constructor
        /// that takes a list of cells, and carried over by the copy constructor; otherwise GetCell
        /// always returns null.
        /// </summary>
        private Dictionary<int, int> columnIndex_CellIndex;

        public bool IsSubtotal;

        // used in creating the template
        public RowM(Dictionary<int, ColumnInfo> headerRow, CellFormatM cellFormat)
        {
            Cells = new List<CellM>(headerRow.Count);
            foreach (var col in headerRow)
            {
                // Each cell gets its own format copy, so formatting one cell later leaves its
                // neighbours unchanged; a null format gives each cell a fresh default.
                var cell = new CellM(null, cellFormat == null ? new CellFormatM() : new CellFormatM(cellFormat));
                cell.Name = col.Key;
                cell.Index = col.Value.Index;
                Cells.Add(cell);
            }
        }

        public RowM(Dictionary<int, ColumnInfo> headerRow)
        {
            Cells = new List<CellM>(headerRow.Count);
            foreach (var col in headerRow)
            {
                // These cells have a null Format, so the AddCellContent overload taking
                // numberFormatId cannot be used on them.
                var cell = new CellM();
                cell.Name = col.Key;
                cell.Index = col.Value.Index;
                Cells.Add(cell);
            }
        }

        // used in creating the template
        public RowM(int totalCells)
        {
            Cells = new List<CellM>(totalCells);

            for (var i = 0; i < totalCells; i++)
            {
                // Each cell gets its own default format.
                Cells.Add(new CellM(null, new CellFormatM()));
            }
        }

        // deep copy constructor
        public RowM(RowM row)
        {
            // For a null or empty source, Cells stays null rather than becoming an empty list.
            if (row != null && row.Cells.HasElement())
            {
                Cells = new List<CellM>();
                foreach (var c in row.Cells)
                {
                    // Each copy keeps Content, Merged and its own Format copy, but not Name,
                    // Index, ColumnInfo or IsSubtotal. Every source cell therefore needs a
                    // non-null Format.
                    Cells.Add(new CellM(c));
                }
            }
            if (row != null)
            {
                IsSubtotal = row.IsSubtotal;
                if (row.columnIndex_CellIndex != null)
                {
                    columnIndex_CellIndex = new Dictionary<int, int>(row.columnIndex_CellIndex);
                }
            }
        }

        public RowM(List<CellM> cells, bool isSubtotal = false)
        {
            IsSubtotal = isSubtotal;
            // The caller's list is kept rather than copied, so later changes to it show in this
            // row.
            Cells = cells;

            columnIndex_CellIndex = new Dictionary<int, int>();
            for (var i = 0; i < cells.Count; i++)
            {
                // Every cell needs a ColumnInfo, and a repeated ColumnName keeps its last
                // position: names 5, 7, 5 map 5 to 2 and 7 to 1.
                columnIndex_CellIndex[cells[i].ColumnInfo.ColumnName] = i;
            }
        }

        public void AddCellContent(int cellIndex, object content)
        {
            // A null Cells makes the comparison false, so nothing happens, and an index at or past
            // Count is ignored the same way. A negative index still reaches the list and throws.
            if (Cells?.Count > cellIndex)
            {
                Cells[cellIndex].Content = content;
            }
        }

        public void AddCellContent(int cellIndex, object content, int numberFormatId)
        {
            if (Cells?.Count > cellIndex)
            {
                Cells[cellIndex].Content = content;
                // A negative id leaves the cell's current number format unchanged.
                if (numberFormatId >= 0)
                {
                    Cells[cellIndex].Format.NumberFormatId = numberFormatId;
                }
            }
        }

        public void AddCellContent(int cellIndex, object content, CellFormatM cellFormat)
        {
            if (Cells?.Count > cellIndex)
            {
                Cells[cellIndex].Content = content;
                if (cellFormat != null)
                {
                    // The format is assigned by reference, so passing one instance to several
                    // cells makes them share it.
                    Cells[cellIndex].Format = cellFormat;
                }
            }
        }

        public CellM GetCell(int columnName)
        {
            int index;
            // Returns null when the lookup was never built or the column name is not in it.
            if (columnIndex_CellIndex != null && columnIndex_CellIndex.TryGetValue(columnName, out index))
            {
                return Cells[index];
            }
            return null;
        }

        public CellM this[int index]
        {
            // Reads by position in Cells, whereas GetCell looks up by column name.
            get { return Cells[index]; }
            set { }
        }
    }
}

/********************************************************************
 *  AcadTableDal.cs
 *  Holds all AutoCAD methods that are specific to the drawing and 
 *  manipulation of Table objects.
 * ******************************************************************/
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.GraphicsInterface;
using Cell = Autodesk.AutoCAD.DatabaseServices.Cell;

namespace BrameRo.DataAccessLayer
{
    #region Usings
    #endregion

    /// <summary>
    /// Builds AutoCAD tables from string grids: each insert method creates a table style, fills and
    /// formats the cells, generates the layout, inserts the table into paper space and passes it
    /// with its origin to DrageEntity.
    /// </summary>
    internal class AcadTableDal : AcadEntityDal, ITableDal, IDALBase
    {
        #region Methods

        /// <summary>
        /// Creates a Table entity in the current drawing in paperspace. 
        /// </summary>
        /// <param name="data">The cell texts by row and column.</param>
        public void insertTable(string[,] data)
        {

            // data is indexed [row, column]; a null entry leaves its cell empty and, outside the
            // last row, is merged with cells to its left further below.
            Table tbl = new Table();
            tbl.TableStyle = getTableStyle();

            // Row and column counts come straight from the array bounds. The widening of column 2
            // below needs at least three columns.
            tbl.SetSize(data.GetLength(0), data.GetLength(1));
            tbl.SetColumnWidth(11);

            tbl.SetRowHeight(2.5);
            tbl.Width = 121.3;


            tbl.Position = Point3d.Origin;

            Color col1 = Color.FromRgb(228, 209, 170);
            Color col2 = Color.FromRgb(239, 228, 205);
            Color col3 = Color.FromRgb(204, 204, 204);

            System.Int32 rows = data.GetLength(0);
            System.Int32 cols = data.GetLength(1);

            for (int i = 0; i < rows; i++)
            {
                // Row 0 is made taller once, before its cells are filled; with more than one row
                // it shows no borders, since every border is hidden below and no later branch
                // applies to row 0.
                if (i == 0)
                {
                    tbl.Rows[0].Height = 5;
                    tbl.Columns[2].Width = 20;
                }

                for (int j = 0; j < cols; j++)
                {

                    Cell cell = tbl.Cells[i, j];
                    if (data[i, j] != null)
                    {
                        cell.TextString = data[i, j];
                    }

                    tbl.Cells[i, j].Borders.Left.Margin = 0.5;

                    // Striping starts at row 3 and grey fills only odd rows. With six rows, rows 3
                    // and 5 turn grey and row 4 stays unfilled; row 5, being last, may be refilled
                    // with col1 further down.
                    if (i > 2)
                    {
                        if (i % 2 == 1)
                        {
                            cell.BackgroundColor = col3;
                        }
                    }

                    // All four borders are hidden first so the branches below show only the double
                    // lines they set; moving these lines after them would erase the frame.
                    cell.Borders.Top.IsVisible = false;
                    cell.Borders.Bottom.IsVisible = false;
                    cell.Borders.Left.IsVisible = false;
                    cell.Borders.Right.IsVisible = false;

                    // Row 1 opens the frame with a double top line, plus double left and right
                    // lines on the outer columns, and takes the col1 fill; row 2 takes col2.
                    if (i == 1)
                    {
                        cell.BackgroundColor = col1;
                        cell.Borders.Top.IsVisible = true;
                        cell.Borders.Top.LineStyle = GridLineStyle.DoubleLine;
                        cell.Borders.Top.DoubleLineSpacing = 0.2;

                        if (j == 0)
                        {
                            cell.Borders.Left.DoubleLineSpacing = 0.2;
                            cell.Borders.Left.LineStyle = GridLineStyle.DoubleLine;
                            cell.Borders.Left.IsVisible = true;
                        }
                        if (j == cols - 1)
                        {
                            cell.Borders.Right.DoubleLineSpacing = 0.2;
                            cell.Borders.Right.LineStyle = GridLineStyle.DoubleLine;
                            cell.Borders.Right.IsVisible = true;
                        }
                    }

                    else if (i == 2)
                    {
                        cell.BackgroundColor = col2;
                    }

                    // Rows 1 to rows-2 get double lines on their outer sides, which joins row 1's
                    // top line to the last row's bottom line.
                    if (j == 0 && i > 0 && i < rows - 1)
                    {
                        cell.Borders.Left.DoubleLineSpacing = 0.2;
                        cell.Borders.Left.LineStyle = GridLineStyle.DoubleLine;
                        cell.Borders.Left.IsVisible = true;
                    }
                    if (j == cols - 1 && i > 0 && i < rows - 1)
                    {
                        cell.Borders.Right.DoubleLineSpacing = 0.2;
                        cell.Borders.Right.LineStyle = GridLineStyle.DoubleLine;
                        cell.Borders.Right.IsVisible = true;
                    }
                    // The last row closes the frame with a double bottom line on every cell and
                    // double outer sides. It is filled col1 only when its first cell is empty or
                    // whitespace; otherwise it keeps any stripe colour set above.
                    if (i == rows - 1)
                    {

                        // Column 0 of this row was filled when j was 0, so this check sees its
                        // final text for every j.
                        if (string.IsNullOrWhiteSpace(tbl.Cells[i, 0].TextString))
                        {

                            cell.BackgroundColor = col1;
                        }

                        if (j == 0)
                        {
                            cell.Borders.Left.DoubleLineSpacing = 0.2;
                            cell.Borders.Bottom.DoubleLineSpacing = 0.2;
                            cell.Borders.Left.LineStyle = GridLineStyle.DoubleLine;
                            cell.Borders.Bottom.LineStyle = GridLineStyle.DoubleLine;
                            cell.Borders.Left.IsVisible = true;
                            cell.Borders.Bottom.IsVisible = true;
                        }

                        if (j > 0 && j != cols - 1)
                        {
                            cell.Borders.Bottom.DoubleLineSpacing = 0.2;
                            cell.Borders.Bottom.LineStyle = GridLineStyle.DoubleLine;
                            cell.Borders.Bottom.IsVisible = true;
                        }
                        if (j == cols - 1)
                        {
                            cell.Borders.Right.DoubleLineSpacing = 0.2;
                            cell.Borders.Bottom.DoubleLineSpacing = 0.2;
                            cell.Borders.Right.LineStyle = GridLineStyle.DoubleLine;
                            cell.Borders.Bottom.LineStyle = GridLineStyle.DoubleLine;
                            cell.Borders.Right.IsVisible = true;
                            cell.Borders.Bottom.IsVisible = true;
                        }
                    }

                }
            }

            // startCol holds the row index of an open run of null cells and startRow the column
            // where its merge begins; -1 in both means no run is open.
            int startCol = -1;
            int startRow = -1;
            int endCol = -1;


            // The last row is skipped, so its nulls are never merged. A run opened in a row always
            // ends by that row's last column, which either holds text or is null, and both end the
            // run, so merges never span rows.
            for (int i = 0; i < rows - 1; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    // The merge begins one column left of the first null, so the text before a gap
                    // spreads over the empty cells that follow it.
                    if (data[i, j] == null && startCol == -1 && startRow == -1)
                    {
                        startCol = i;
                        // With a null in column 0 there is no cell to the left, so the run starts at
                        // column 0 itself.
                        startRow = j > 0 ? j - 1 : 0;
                    }


                    if ((data[i, j] != null && startCol != -1 && startRow != -1) ||
                        (data[i, j] == null && j == (cols - 1)))
                    {
                        // For example, a row 3 of A, null, null, B opens a run at j 1 with left
                        // column 0; at j 3, B ends it with endCol 2, so cells 0 to 2 of row 3
                        // merge and show A.
                        if (data[i, j] == null && j == (cols - 1))
                            endCol = j;
                        else
                            endCol = j - 1;

                        // CellRange.Create takes top row, left column, bottom row and right
                        // column; top and bottom are the same row here.
                        Autodesk.AutoCAD.DatabaseServices.CellRange range = Autodesk.AutoCAD.DatabaseServices.CellRange.Create(tbl, startCol, startRow, i, endCol);
                        tbl.MergeCells(range);
                        startCol = startRow = -1;
                    }
                }
            }

            tbl.GenerateLayout();

            Point3d drageFrom = tbl.Position;

            ID objId = InsertEntity(tbl, BlockTableRecord.PaperSpace);
            try
            {
                // If switching to paper space throws, the table stays where it was inserted and
                // DrageEntity is skipped.
                acCurEd.SwitchToPaperSpace();
            }
            catch (Exception)
            {

                return;
            }

            DrageEntity(objId, drageFrom);
        }

        public void insertTable1(string[,] data)
        {
            // A simpler layout built on the second style: fixed column widths and banded fills,
            // with no border or merge handling.
            Table tbl = new Table();
            tbl.TableStyle = getTableStyle1();


            System.Int32 rows = data.GetLength(0);
            System.Int32 cols = data.GetLength(1);
            tbl.SetSize(rows, cols);

            tbl.SetColumnWidth(11);

            tbl.SetRowHeight(2.5);
            tbl.Width = 121.3;


            tbl.Position = Point3d.Origin;
            // Row 0 is unmerged so its cells keep separate texts. The widths below address column
            // 5, so the data needs at least six columns.
            tbl.UnmergeCells(tbl.Rows[0]);
            tbl.Columns[0].Width = 26;
            tbl.Columns[1].Width = 9;
            tbl.Columns[2].Width = 25;
            tbl.Columns[3].Width = 10;
            tbl.Columns[5].Width = 10;


            Color col1 = Color.FromRgb(228, 209, 170);
            Color col3 = Color.FromRgb(204, 204, 204);

            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    Cell cell = tbl.Cells[i, j];
                    if (data[i, j] != null)
                    {
                        cell.TextString = data[i, j];
                    }

                    // The first and last rows take col1, and odd rows between them turn grey. With
                    // five rows: rows 0 and 4 are col1, rows 1 and 3 grey, and row 2 stays
                    // unfilled.
                    if (i == 0 || i == (rows - 1))
                    {
                        cell.BackgroundColor = col1;
                    }
                    else if (i % 2 == 1)
                    {


                        cell.BackgroundColor = col3;
                    }

                    tbl.Cells[i, j].Borders.Left.Margin = 0.5;
                }
            }

            tbl.GenerateLayout();

            Point3d drageFrom = tbl.Position;

            ID objId = InsertEntity(tbl, BlockTableRecord.PaperSpace);
            try
            {
                acCurEd.SwitchToPaperSpace();
            }
            catch (Exception)
            {

                return;
            }

            DrageEntity(objId, drageFrom);
        }

        /// <summary>
        /// Builds a new table style with a left-aligned title row and centred header and data rows,
        /// stores it under the key custom and returns its id.
        /// </summary>
        private ObjectId getTableStyle()
        {
            ObjectId tbl = ObjectId.Null;
            using (acCurDoc.LockDocument())
            {
                try
                {
                    using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        DBDictionary tableStyleDict = (DBDictionary)acTrans.GetObject(
                            acCurDb.TableStyleDictionaryId, OpenMode.ForRead);
                        TableStyle ts = new TableStyle();
                        ts.SetAlignment(CellAlignment.MiddleLeft, (int)RowType.TitleRow);
                        ts.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.HeaderRow);
                        ts.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.DataRow);
                        // The database's current text style is opened for write and its face
                        // changed to Arial, keeping bold, italic, character set and pitch, so
                        // every text using that style in the drawing changes as well.
                        TextStyleTableRecord txt = (TextStyleTableRecord)acTrans.GetObject(acCurDb.Textstyle, OpenMode.ForWrite);
                        FontDescriptor txtFont = txt.Font;
                        FontDescriptor newTestFont = new FontDescriptor("Arial", txtFont.Bold, txtFont.Italic, txtFont.CharacterSet, txtFont.PitchAndFamily);
                        txt.Font = newTestFont;

                        ts.SetTextHeight(2.5, (int)RowType.TitleRow);
                        ts.SetTextHeight(1.2, (int)RowType.HeaderRow);
                        ts.SetTextHeight(1.0, (int)RowType.DataRow);
                        ts.SetFormat("First capital", RowType.DataRow | RowType.TitleRow | RowType.HeaderRow);
                        // SetAt replaces any existing entry named custom; the dictionary is
                        // upgraded to write only around this change.
                        tableStyleDict.UpgradeOpen();
                        tbl = tableStyleDict.SetAt("custom", ts);
                        acTrans.AddNewlyCreatedDBObject(ts, true);
                        tableStyleDict.DowngradeOpen();
                        acCurDoc.Editor.Regen();
                        // Any exception skips Commit, so the transaction is disposed without
                        // committing and ObjectId.Null is returned as the style.
                        acTrans.Commit();
                    }
                }
                catch (Exception)
                {


                }
            }

            return tbl;
        }

        /// <summary>
        /// Follows the same steps as getTableStyle, but centres every row, uses smaller title and
        /// header heights and leaves the title row without a format. It writes to the same custom
        /// key, so it replaces whatever style getTableStyle stored.
        /// </summary>
        private ObjectId getTableStyle1()
        {
            ObjectId tbl = ObjectId.Null;
            using (acCurDoc.LockDocument())
            {
                try
                {
                    using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        DBDictionary tableStyleDict = (DBDictionary)acTrans.GetObject(
                            acCurDb.TableStyleDictionaryId, OpenMode.ForRead);
                        TableStyle ts = new TableStyle();
                        ts.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.TitleRow);
                        ts.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.HeaderRow);
                        ts.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.DataRow);
                        TextStyleTableRecord txt = (TextStyleTableRecord)acTrans.GetObject(acCurDb.Textstyle, OpenMode.ForWrite);
                        FontDescriptor txtFont = txt.Font;


                        FontDescriptor newTestFont = new FontDescriptor("Arial", txtFont.Bold, txtFont.Italic, txtFont.CharacterSet, txtFont.PitchAndFamily);
                        txt.Font = newTestFont;

                        ts.SetTextHeight(1.2, (int)RowType.TitleRow);
                        ts.SetTextHeight(1.0, (int)RowType.HeaderRow);
                        ts.SetTextHeight(1.0, (int)RowType.DataRow);
                        ts.SetFormat("First capital", RowType.DataRow | RowType.HeaderRow);
                        tableStyleDict.UpgradeOpen();
                        tbl = tableStyleDict.SetAt("custom", ts);
                        acTrans.AddNewlyCreatedDBObject(ts, true);
                        tableStyleDict.DowngradeOpen();
                        acCurDoc.Editor.Regen();
                        acTrans.Commit();
                    }
                }
                catch (Exception)
                {


                }
            }

            return tbl;
        }
        #endregion

    }
}

using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZENVELOR.Controls
{
    /// <summary>
    /// Groups the rows of a bound DataGridView on one column: the bound list is kept ordered by
    /// that column's value, and the first row of each group gets a line above it with the group
    /// value.
    /// </summary>
    public class DataGridViewGrouper
    {
        private readonly DataGridView grid;
        private DataGridViewColumn groupColumn;
        private bool sorting;

        public DataGridViewGrouper(DataGridView grid)
        {
            this.grid = grid;
            grid.DataBindingComplete += (s, e) => SortOnGroup();
            grid.RowPostPaint += Grid_RowPostPaint;
        }

        /// <summary>
        /// Groups on column; null removes the grouping.
        /// </summary>
        public void SetGroupOn(DataGridViewColumn column)
        {
            groupColumn = column;
            SortOnGroup();
            grid.Invalidate();
        }

        private object GroupValue(object item)
        {
            return item?.GetType().GetProperty(groupColumn.DataPropertyName)?.GetValue(item);
        }

        private void SortOnGroup()
        {
            if (sorting || groupColumn == null)
                return;
            IList list = (grid.DataSource as BindingSource)?.List ?? grid.DataSource as IList;
            if (list == null || list.IsReadOnly || list.Count < 2)
                return;
            // OrderBy is stable, so rows keep their order inside a group.
            var ordered = list.Cast<object>().OrderBy(i => GroupValue(i)?.ToString()).ToList();
            sorting = true;
            for (int i = 0; i < ordered.Count; i++)
                list[i] = ordered[i];
            (grid.DataSource as BindingSource)?.ResetBindings(false);
            sorting = false;
        }

        private void Grid_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            if (groupColumn == null || e.RowIndex < 0 || e.RowIndex >= grid.Rows.Count)
                return;
            var value = grid.Rows[e.RowIndex].Cells[groupColumn.Index].Value?.ToString();
            var previous = e.RowIndex > 0 ? grid.Rows[e.RowIndex - 1].Cells[groupColumn.Index].Value?.ToString() : null;
            if (e.RowIndex > 0 && value == previous)
                return;
            var top = e.RowBounds.Top;
            e.Graphics.DrawLine(Pens.DimGray, e.RowBounds.Left, top, e.RowBounds.Right, top);
        }
    }
}

/*
 * Shows a checkable tree of filter categories, ordered by OrderIndex, with one child node per
 * name, and writes every check change straight into the FilterItem and FilterInfo objects passed
 * in. The constructor first carries earlier selections over by category and name, then wires
 * AfterCheck, which keeps category and name boxes in step through a shared re-entrancy flag. The
 * Filter button raises InvokeFilter with that same edited list, and the dialog stays open until
 * Close or Escape.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static BridaNex.Helper;

namespace ZENVELOR.Info
{
    /// <summary>
    /// The filter dialog of the register and modify dialogs: one checkable list per category
    /// (building, floor, room type ...) with each name's count. "Filter" hands the choice to
    /// InvokeFilter with the action "filterEntities"; the previous choice (selectedFilters) is
    /// checked again when the dialog opens.
    /// </summary>
    public class Filters : Form
    {
        public delegate void ApplyFilter(List<FilterInfo> selectedFilters, string action);

        public event ApplyFilter InvokeFilter;

        /// <summary>
        /// The caller's list itself, not a copy, so checking boxes changes the caller's objects.
        /// </summary>
        private readonly List<FilterInfo> filters;
        private readonly TreeView treeView_Filters = new TreeView { Dock = DockStyle.Fill, CheckBoxes = true };
        /// <summary>
        /// Set while AfterCheck changes other nodes; those changes can raise AfterCheck again,
        /// which then returns at once instead of recursing.
        /// </summary>
        private bool checking;

        public Filters(List<FilterInfo> filters, EntityType entityType, List<FilterInfo> selectedFilters)
        {
            this.filters = filters ?? new List<FilterInfo>();
            Text = $"Filter {entityType}";
            Size = new Size(320, 420);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;

            foreach (var info in this.filters.OrderBy(f => f.OrderIndex))
            {
                var previous = selectedFilters?.FirstOrDefault(f => f.Category == info.Category);
                var category = new TreeNode(info.Category) { Tag = info };
                foreach (var item in info.FilterItems)
                {
                    // Items are matched by Name within the same Category; an item with no earlier
                    // match keeps its own IsSelected, and a null selectedFilters leaves every item
                    // unchanged.
                    var before = previous?.FilterItems.FirstOrDefault(i => i.Name == item.Name);
                    if (before != null)
                        item.IsSelected = before.IsSelected;
                    // A name "A" with Count 3 shows as "A (3)".
                    category.Nodes.Add(new TreeNode($"{item.Name} ({item.Count})") { Tag = item, Checked = item.IsSelected });
                }
                category.Checked = info.FilterNotApplied;
                treeView_Filters.Nodes.Add(category);
            }
            // Attached only after the tree is built, so the Checked values set above do not run
            // the handler.
            treeView_Filters.AfterCheck += TreeView_Filters_AfterCheck;
            treeView_Filters.ExpandAll();

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var filter = new Button { Text = "Filter" };
            filter.Click += (s, e) => InvokeFilter?.Invoke(this.filters, "filterEntities");
            buttons.Controls.Add(close);
            buttons.Controls.Add(filter);
            CancelButton = close;
            Controls.Add(treeView_Filters);
            Controls.Add(buttons);
        }

        /// <summary>
        /// A category check box checks or clears all its names; a name updates its category box.
        /// </summary>
        private void TreeView_Filters_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (checking)
                return;
            checking = true;
            if (e.Node.Tag is FilterInfo info)
            {
                foreach (TreeNode child in e.Node.Nodes)
                {
                    child.Checked = e.Node.Checked;
                    ((FilterItem)child.Tag).IsSelected = e.Node.Checked;
                }
            }
            else if (e.Node.Tag is FilterItem item)
            {
                item.IsSelected = e.Node.Checked;
                // The category box is read back from FilterNotApplied after the item changed, not
                // worked out here.
                e.Node.Parent.Checked = ((FilterInfo)e.Node.Parent.Tag).FilterNotApplied;
            }
            checking = false;
        }
    }
}

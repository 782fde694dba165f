using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZENVELORHelper
{
    /// <summary>
    /// Windows Forms helpers: single-instance forms, menu items, list bindings and small dialogs.
    /// </summary>
    public static partial class UIHelper
    {
        /// <summary>
        /// True when a form of that name (its Name or its type name) is open; the open form is
        /// brought to the front, so a second request goes to it. A form that is closing counts as
        /// open only with searchClosing.
        /// </summary>
        public static bool IsFormOpen(string formName, bool searchClosing = false)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (form.Name != formName && form.GetType().Name != formName)
                    continue;

                bool closing = form.IsDisposed || form.Disposing || !form.Visible;
                if (closing)
                {
                    if (searchClosing)
                        return true;
                    continue;
                }

                if (form.WindowState == FormWindowState.Minimized)
                    form.WindowState = FormWindowState.Normal;
                form.Activate();
                return true;
            }
            return false;
        }

        /// <summary>A menu item with the text (mnemonics allowed) and click handler; null leaves it without one.</summary>
        public static ToolStripMenuItem CreateToolStripMenuItem(EventHandler onClick, string text, string name = "")
        {
            var item = new ToolStripMenuItem(text);
            if (!string.IsNullOrEmpty(name))
                item.Name = name;
            if (onClick != null)
                item.Click += onClick;
            return item;
        }

        /// <summary>Widens the drop-down list so the longest entry shows in full.</summary>
        public static void SetMaxDropdownWidth(ComboBox comboBox)
        {
            if (comboBox == null)
                return;
            int width = comboBox.Width;
            foreach (var item in comboBox.Items)
            {
                int itemWidth = TextRenderer.MeasureText(comboBox.GetItemText(item), comboBox.Font).Width;
                width = Math.Max(width, itemWidth);
            }
            if (comboBox.Items.Count > comboBox.MaxDropDownItems)
                width += SystemInformation.VerticalScrollBarWidth;
            comboBox.DropDownWidth = width;
        }

        /// <summary>Binds a list control to the source, showing displayMember and giving valueMember ("" for the item itself).</summary>
        public static void AddBindingSourceToListControl(this ListControl control, BindingSource bindingSource, string displayMember, string valueMember)
        {
            control.DisplayMember = displayMember ?? "";
            control.ValueMember = valueMember ?? "";
            control.DataSource = bindingSource;
        }

        /// <summary>
        /// Binds the enum values to the control as KeyValuePair&lt;T, string&gt; items whose Value is
        /// the enum name, so displayMember "Value" shows the name and valueMember "Key" gives the enum.
        /// </summary>
        public static void AddBindingSourceToComboBoxForEnum<T>(List<T> values, ListControl control, string displayMember, string valueMember)
        {
            var items = values.ToDictionary(v => v, v => v.ToString());
            AddBindingSourceToListControl(control, new BindingSource(items, null), displayMember, valueMember);
        }

        /// <summary>
        /// Adds the text to the source when add is set and it is missing (at index, or at the end
        /// when index is negative), and removes it otherwise.
        /// </summary>
        public static void ToggleStringOnBindingSource(BindingSource bindingSource, bool add, string text, int index)
        {
            if (bindingSource == null)
                return;
            bool present = bindingSource.Contains(text);
            if (add && !present)
            {
                if (index < 0 || index >= bindingSource.Count)
                    bindingSource.Add(text);
                else
                    bindingSource.Insert(index, text);
            }
            else if (!add && present)
            {
                bindingSource.Remove(text);
            }
        }

        /// <summary>Asks for one line of text; Cancel gives "".</summary>
        public static string DisplayInputBox(string prompt, string title, string defaultValue = "", IWin32Window owner = null)
        {
            using (var form = new Form())
            using (var label = new Label())
            using (var textBox = new TextBox())
            using (var ok = new Button())
            using (var cancel = new Button())
            {
                form.Text = title;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
                form.MinimizeBox = form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.ClientSize = new Size(360, 110);

                label.Text = prompt;
                label.SetBounds(10, 10, 340, 20);
                textBox.Text = defaultValue ?? "";
                textBox.SetBounds(10, 35, 340, 20);
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.SetBounds(194, 72, 75, 25);
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.SetBounds(275, 72, 75, 25);

                form.Controls.AddRange(new Control[] { label, textBox, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;

                var result = owner == null ? form.ShowDialog() : form.ShowDialog(owner);
                return result == DialogResult.OK ? textBox.Text : "";
            }
        }

        /// <summary>Shows a message that closes itself after the given milliseconds (or on OK).</summary>
        public static void DisplayOnAutoClosingMessageBox(string caption, string text, int milliseconds)
        {
            using (var form = new Form())
            using (var label = new Label())
            using (var ok = new Button())
            using (var timer = new Timer())
            {
                form.Text = caption;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MinimizeBox = form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.ClientSize = new Size(320, 90);
                label.Text = text;
                label.SetBounds(10, 10, 300, 40);
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.SetBounds(235, 58, 75, 25);
                form.Controls.AddRange(new Control[] { label, ok });
                form.AcceptButton = ok;

                timer.Interval = Math.Max(1, milliseconds);
                timer.Tick += (s, e) => { timer.Stop(); form.Close(); };
                form.Shown += (s, e) => timer.Start();
                form.ShowDialog();
            }
        }
    }
}

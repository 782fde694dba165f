/*
 * Lets the user tick cameras in a grid bound directly to the caller's Camera list, and requires at
 * least one ticked camera before saving. The constructor keeps the list, places a tick box over
 * the first header cell, and binds the list so the tick column edits each camera's IsSelected.
 * SelectedCameras returns that same list, not a filtered one, so callers must check IsSelected
 * themselves.
 */
using DrasaVan.DataAccessLayer.Framework.Cameras;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZENVELOR.CommonForms
{
    public partial class SelectCamerasFrm : Form
    {
        /// <summary>
        /// Holds the caller's list itself, so ticking a row changes the caller's Camera objects.
        /// </summary>
        private List<Camera> selectedCameras = null;
        public List<Camera> SelectedCameras
        {
            get { return selectedCameras; }
        }

        CheckBox headerCheckBox = new CheckBox();

        public SelectCamerasFrm(List<Camera> allCameras)
        {
            selectedCameras = allCameras;
            InitializeComponent();
            AddCheckboxToHeader();
            BindCameraNames();
        }

        private void AddCheckboxToHeader()
        {
            // Row index -1 gives the header cell of column 0. The box is laid over it as a child
            // control of the grid.
            Point headerCellLocation = dataGrid_Cameras.GetCellDisplayRectangle(0, -1, true).Location;
            headerCheckBox.Location = new Point(headerCellLocation.X + 10,
            headerCellLocation.Y + 2);
            headerCheckBox.BackColor = Color.White;
            headerCheckBox.Size = new Size(18, 18);
            // Starts ticked without changing any row's value.
            headerCheckBox.Checked = true;
            headerCheckBox.Click += new EventHandler(HeaderCheckBox_Clicked);
            this.dataGrid_Cameras.Controls.Add(headerCheckBox);
        }

        private void BindCameraNames()
        {
            BindingSource mybindingsource = new BindingSource();
            mybindingsource.DataSource = selectedCameras;
            dataGrid_Cameras.DataSource = mybindingsource;
            // Only these two designer columns stay visible. Any columns the binding adds for other
            // Camera properties are hidden.
            List<string> VisibleCols = new List<string>() { "checkBox_IsSelected", "CameraName" };
            foreach (DataGridViewColumn colm in this.dataGrid_Cameras.Columns)
            {
                colm.Visible = VisibleCols.Contains(colm.Name);
            }

            this.dataGrid_Cameras.Refresh();
        }

        private void HeaderCheckBox_Clicked(object sender, EventArgs e)
        {
            // Ends any cell edit in progress, then sets every row's tick to the header box's
            // state.
            dataGrid_Cameras.EndEdit();
            foreach (DataGridViewRow row in dataGrid_Cameras.Rows)
            {
                ((row.Cells[0] as DataGridViewCheckBoxCell).Value) = headerCheckBox.Checked;
            }
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            // Counts ticks on the bound cameras, not on the grid cells. With none ticked, the
            // result is Retry and a message is shown; otherwise the result is Yes and the form is
            // hidden, not disposed.
            int selectedCount = selectedCameras.Count(c => c.IsSelected);
            if (selectedCount > 0)
            {
                DialogResult = DialogResult.Yes;
                this.Hide();
            }
            else
            {
                DialogResult = DialogResult.Retry;
                MessageBox.Show("Please select atleast one camera.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
    }
}

/*
 * A dialog for editing a string-to-number parameter map in a two-column grid: names in the first
 * column, numbers in the second. The constructor copies the caller's map twice, once as the
 * working map and once as the original, and both use case-insensitive keys. Several buttons
 * replace the working map (load defaults, rebuild from model entities, import a file, undo) and
 * then redraw the grid through LoadParametersMap. Row edits change only the grid until Save
 * rebuilds the working map from it. The isParameterMapModified flag is shared by every edit path,
 * and it decides whether hiding the form asks about unsaved changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;

using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.View;
using DrasaVan.DataAccessLayer.Framework;

using static BridaNex.DictionaryExtensions;
using static BridaNex.ListExtensions;
using static ZENVELOR.UIBase.ZENVELORBase;
using BridaNex;
using ParameterMapName = BridaNex.Helper.ParameterMapName;

namespace ZENVELOR.CommonForms
{
    public partial class EditParametersFrm : Form
    {
        /// <summary>
        /// Supplies the entity services used for defaults, model entities, file paths and
        /// layer-character checks.
        /// </summary>
        private ZENVELORBase uiBase;
        /// <summary>
        /// Selects which default source, visible buttons and validation rule apply.
        /// </summary>
        private ParameterMapName parameterName;
        /// <summary>
        /// The working map, read by GetParametersMap; Save and Undo replace it with a new instance.
        /// </summary>
        private Dictionary<string, double> parametersMap;
        /// <summary>
        /// Kept unchanged for Undo, and used by Save to carry over values while the value column is
        /// hidden.
        /// </summary>
        private Dictionary<string, double> originalParametersMap;
        /// <summary>
        /// Set by every grid or map change, and tested when the form becomes hidden.
        /// </summary>
        private bool isParameterMapModified = false;
        /// <summary>
        /// Mirrors column2.Visible, so Save requires numbers only when the user can see and type
        /// them.
        /// </summary>
        private bool valueColumnVisible = true;

        /// <summary>
        /// The dialog's window title and first grid column take their text from column1Text, and an
        /// empty column2Text hides the value column.
        /// </summary>
        public EditParametersFrm(ParameterMapName parameterName, Dictionary<string, double> parametersMap,
                                    string column1Text, string column2Text,
                                    ZENVELORBase uiBase, bool showRecreateFromModel = false)
        {
            InitializeComponent();
            // An empty first header shows a message and ends construction here, before any
            // columns, buttons or maps are set up.
            if(string.IsNullOrWhiteSpace(column1Text))
            {
                MessageBox.Show("Column 1 Header Text cannot be empty");
                return;
            }
            Text = "Edit " + column1Text;
            var column1 = new DataGridViewTextBoxColumn();
            var column2 = new DataGridViewTextBoxColumn();
            {
                column1.HeaderText = column1Text;
                column1.Name = "column1";
                column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                dgv_EditParameters.Columns.Add(column1);
                column2.HeaderText = column2Text;
                column2.Name = "column2";
                column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                dgv_EditParameters.Columns.Add(column2);
                if (string.IsNullOrWhiteSpace(column2Text))
                {
                    // The chained assignment hides the column and records the hidden state in a
                    // single step.
                    valueColumnVisible = column2.Visible = false;
                }
            }

            // list of buttons to show only for the given parameter maps
            var showParamNameList = new List<ParameterMapName>()
            {
                ParameterMapName.BuildingNames, ParameterMapName.FloorNames, ParameterMapName.RoomDescriptions
            };

            // show or hide the button to re-create from model
            button_RecreateFromModel.Visible = showRecreateFromModel;
            // Import and export show only for BuildingNames, FloorNames and RoomDescriptions.
            button_ImportFromFile.Visible = button_ExportToFile.Visible = showParamNameList.Contains(parameterName);

            // show or hide insert
            button_InsertAbove.Visible = parameterName != ParameterMapName.SpaceBaseChargeList;

            this.uiBase = uiBase;
            this.parameterName = parameterName;
            // Copying into new dictionaries keeps grid edits away from the caller's map until the
            // caller reads GetParametersMap.
            this.parametersMap = new Dictionary<string, double>(parametersMap, StringComparer.OrdinalIgnoreCase);
            this.originalParametersMap = new Dictionary<string, double>(parametersMap, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Fills the grid the first time the form loads; later map changes call LoadParametersMap
        /// directly.
        /// </summary>
        private void EditParametersFrm_Load(object sender, EventArgs e)
        {
            LoadParametersMap();
        }

        /// <summary>
        /// Clears the grid first so that each reload replaces the rows instead of adding to them;
        /// the grid's rows come from enumerating the working map.
        /// </summary>
        private void LoadParametersMap()
        {
            dgv_EditParameters.Rows.Clear();
            if (parametersMap.HasNoElement())
            {
                return;
            }

            foreach (var kvp in parametersMap)
            {
                dgv_EditParameters.Rows.Add(kvp.Key, kvp.Value);
            }
            dgv_EditParameters.Refresh();
        }

        /// <summary>
        /// Returns the working map as it stands, so the caller sees grid edits only after a
        /// successful Save has rebuilt it.
        /// </summary>
        public Dictionary<string, double> GetParametersMap()
        {
            return parametersMap;
        }

        /// <summary>
        /// Rebuilds the working map from the grid rows and colours invalid cells red. Any invalid
        /// or duplicate cell cancels the dialog result, so the form stays open.
        /// </summary>
        private void button_SaveChanges_Click(object sender, EventArgs e)
        {
            int invalidCellsCount = 0;
            // Starts from an empty case-insensitive map, so names such as "Floor 1" and "floor 1"
            // count as duplicates.
            parametersMap = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
            if (dgv_EditParameters.Rows.Count > 0)
            {
                foreach (DataGridViewRow row in dgv_EditParameters.Rows)
                {
                    if (row.IsNewRow)
                    {
                        continue;
                    }

                    var param = Convert.ToString(row.Cells[0].Value);
                    var val = Convert.ToString(row.Cells[1].Value);
                    // reset cell color
                    if (row.Cells[0].Style.BackColor != Color.Empty)
                    {
                        row.Cells[0].Style.BackColor = Color.Empty;
                    }
                    if (row.Cells[1].Style.BackColor != Color.Empty)
                    {
                        row.Cells[1].Style.BackColor = Color.Empty;
                    }

                    // Counts the bad cells in this row, not a yes/no flag: an empty name together
                    // with a non-numeric value adds 2.
                    int isValid = 0;
                    if (string.IsNullOrWhiteSpace(param))
                    {
                        row.Cells[0].Style.BackColor = Color.Red;
                        isValid++;
                    }

                    // When the value is not parsed, the row keeps its original value. For example,
                    // with the value column hidden, a key that was 3 stays 3, and a new key gets
                    // 0.
                    double doubleVal = originalParametersMap.ContainsKey(param) ? originalParametersMap[param] : 0;
                    // the value must be a number when the value column is visible, and always for spacebasechargelist
                    if(parameterName == ParameterMapName.SpaceBaseChargeList || valueColumnVisible)
                    {
                        // Replaces the default above with the parsed number; blank text fails the
                        // parse and marks the cell.
                        if (!double.TryParse(val, out doubleVal))
                        {
                            row.Cells[1].Style.BackColor = Color.Red;
                            isValid++;
                        }
                    }

                    // if invalid, don't add in parametersMap but add to counter
                    // otherwise add even if value is null
                    if (isValid > 0)
                    {
                        invalidCellsCount += isValid;
                    }
                    else if (parametersMap.ContainsKey(param))
                    {
                        row.Cells[0].Style.BackColor = Color.Red;
                        invalidCellsCount++;
                    }
                    else
                    {
                        parametersMap[param] = doubleVal;
                    }
                }
            }
            // A successful save clears the modified flag, so hiding afterwards does not prompt. A
            // failed save leaves it set.
            isParameterMapModified = invalidCellsCount > 0;
            if (invalidCellsCount > 0)
            {
                MessageBox.Show(invalidCellsCount + " cells have invalid or duplicate values. Please correct them and save the changes again");
                // The Save button has already set the form's result to OK when this handler runs.
                // Setting it back to None keeps the form open, and FormClosing then refuses to
                // close.
                DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Gathers the model's rooms, windows and amenities into one list for Recreate From Model.
        /// </summary>
        private List<ComputableEntity> GetAllRegisteredEntities()
        {
            var list = new List<ComputableEntity>();
            var roomList = uiBase.RoomBll.GetAll();
            var windowList = uiBase.WindowBll.GetAll();
            var amenityList = uiBase.AmenityBll.GetAll();
            if(roomList.HasElement())
            {
                list.AddRange(roomList);
            }
            if(windowList.HasElement())
            {
                list.AddRange(windowList);
            }
            if(amenityList.HasElement())
            {
                list.AddRange(amenityList);
            }
            return list;
        }

        /// <summary>
        /// Replaces the working map with names taken from model entities. How it does this depends
        /// on the parameter kind, and kinds other than the three handled here end with an empty
        /// map.
        /// </summary>
        private void button_RecreateFromModel_Click(object sender, EventArgs e)
        {
            var entities = GetAllRegisteredEntities();
            if(entities.Count == 0)
            {
                MessageBox.Show("No registered entities found in the model to retrieve entity names");
                return;
            }
            int counter = 0;
            // The current key order is saved before clearing, because the FloorNames branch reuses
            // it.
            var existingOrder = parametersMap.Keys.ToList<string>();
            parametersMap.Clear();
            if(parameterName == ParameterMapName.BuildingNames)
            {
                var buildingNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                entities.ForEach(ent => buildingNames.Add(ent.BuildingName));
                // Building names get increasing counter values as their stored numbers, in the
                // order the set enumerates them.
                foreach(var buildingName in buildingNames)
                {
                    parametersMap[buildingName] = counter++;
                }
            }
            else if(parameterName == ParameterMapName.FloorNames)
            {
                var floorNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                entities.ForEach(ent => floorNames.Add(ent.FloorName));
                //check existing order first
                var finalList = existingOrder;
                // if not found, pull default order from DB - useful especially if user messed up order
                foreach (var floorName in floorNames)
                {
                    if (!finalList.Contains(floorName))
                    {
                        finalList = uiBase.EntityBll.GetDefaultParameterList(ParameterMapName.FloorNames);
                        break;
                    }
                }
                // remove floors that are not listed in entities
                for (int i = 0; i < finalList.Count; i++)
                {
                    if (!floorNames.Contains(finalList[i]))
                    {
                        finalList.RemoveAt(i);
                        i--;
                    }
                }
                // ensure all existing floors are listed in final list
                foreach (var floorName in floorNames)
                {
                    if (!finalList.Contains(floorName))
                    {
                        finalList.Add(floorName);
                    }
                }
                // Example: current order [G, 1, 2] with model floors {1, 2} keeps that order,
                // drops G, and stores 1→0 and 2→1.
                foreach(var floorName in finalList)
                {
                    parametersMap[floorName] = counter++;
                }
            }
            else if(parameterName == ParameterMapName.RoomType)
            {
                var roomTypes = entities.OfType<Room>().ToList();
                foreach(Room room in roomTypes)
                {
                    // Only the first room of each type (ignoring case) supplies the type's
                    // RequiredADF value.
                    if(!string.IsNullOrWhiteSpace(room.RoomType) && !parametersMap.ContainsKey(room.RoomType))
                    {
                        parametersMap[room.RoomType] = room.RequiredADF;
                    }
                }
            }
            LoadParametersMap();
            isParameterMapModified = true;
        }

        /// <summary>
        /// Replaces the working map with defaults for this parameter kind, then redraws the grid
        /// and marks the form as modified.
        /// </summary>
        private void button_LoadDefault_Click(object sender, EventArgs e)
        {
            int counter = 0;
            parametersMap.Clear();
            if (parameterName == ParameterMapName.BuildingNames || parameterName == ParameterMapName.FloorNames ||
                parameterName == ParameterMapName.RoomDescriptions || parameterName == ParameterMapName.RoomGroupNames ||
                parameterName == ParameterMapName.WindowList || parameterName == ParameterMapName.AmenityList ||
                parameterName == ParameterMapName.LayerNames)
            {
                // List-style defaults become names valued 0, 1, 2 and so on, in list order.
                var list = uiBase.EntityBll.GetDefaultParameterList(parameterName);
                foreach (var key in list)
                {
                    parametersMap[key] = counter++;
                }
            }
            else if (parameterName == ParameterMapName.RoomType)
            {
                var map = uiBase.EntityBll.GetDefaultParameterMap(parameterName);
                foreach (var kvp in map)
                {
                    parametersMap[kvp.Key] = kvp.Value;
                }
            }
            else if (parameterName == ParameterMapName.SpaceBaseUsePercentService)
            {
                var map = uiBase.EntityBll.GetDefaultParameterMap(parameterName);
                foreach (var kvp in map)
                {
                    double perc = kvp.Value;
                    // Values of 1 or less are scaled to percentages and values above 1 are kept.
                    // For example, 0.25 becomes 25, 1 becomes 100, and 40 stays 40.
                    parametersMap[kvp.Key] = perc > 1 ? perc : (perc * 100);
                }
            }
            else if (parameterName == ParameterMapName.AmenityUnitEnergy)
            {
                var map = uiBase.EntityBll.GetDefaultParameterMap(ParameterMapName.AmenityUnitEnergy);
                foreach (var kvp in map)
                {
                    parametersMap[kvp.Key] = kvp.Value;
                }
            }
            else if (parameterName == ParameterMapName.DefaultStairLanding)
            {
                // The defaults for this kind are fixed here instead of coming from the entity
                // service.
                var map = new Dictionary<string, double>();
                map.Add("Stair Tread", 1);
                map.Add("Half Landing", 1);
                foreach (var kvp in map)
                {
                    parametersMap[kvp.Key] = kvp.Value;
                }
            }

            LoadParametersMap();
            isParameterMapModified = true;
        }

        /// <summary>
        /// The Cancel button has already set the form's result to Cancel. Hiding the form then
        /// triggers the unsaved-changes check in VisibleChanged.
        /// </summary>
        private void button_Cancel_Click(object sender, EventArgs e)
        {
            // dont dispose since we want to be able to show the same window again
            Hide();
        }

        /// <summary>
        /// Runs on both show and hide, but acts only when the form is being hidden while still
        /// marked as modified.
        /// </summary>
        private void EditParametersFrm_VisibleChanged(object sender, EventArgs e)
        {
            // on hide, check whether there are any possibly unsaved changes and display message box
            // if retry, save changes and set the user dialog result
            if (!Visible && isParameterMapModified)
            {
                var reason = "There are unsaved changes.\n";
                var save = SELLARIOMessageBox.ShowYesNo("Unsaved Changes", reason, "Save and Exit", "Discard Changes");
                if(save)
                {
                    // Retry tells the caller that the user chose "Save and Exit". Choosing
                    // "Discard Changes" leaves the result as it was.
                    DialogResult = DialogResult.Retry;
                }
            }
        }

        /// <summary>
        /// Restores a fresh copy of the original map, so later edits still leave the original
        /// untouched.
        /// </summary>
        private void button_UndoChanges_Click(object sender, EventArgs e)
        {
            parametersMap = new Dictionary<string, double>(originalParametersMap, StringComparer.OrdinalIgnoreCase);
            LoadParametersMap();
            isParameterMapModified = false;
        }

        /// <summary>
        /// Inserts one blank row above the lowest selected row, whatever the number of rows
        /// selected. For example, with rows 4 and 1 selected, the new row goes in at index 1.
        /// </summary>
        private void button_InsertAbove_Click(object sender, EventArgs e)
        {
            //Get whole row
            if (dgv_EditParameters.SelectedRows.Count == 0)
            {
                MessageBox.Show("Please select a row first.");
                return;
            }

            List<int> selectedIdxs = new List<int>();
            foreach (DataGridViewRow row in dgv_EditParameters.SelectedRows)
            {
                selectedIdxs.Add(row.Index);
            }
            selectedIdxs.Sort();
            // get the first of them since the insert point for these rows should probably be the first of these rows. 
            // They might not be contiguous
            int rowIdx = selectedIdxs.First();

            dgv_EditParameters.Rows.Insert(rowIdx, new DataGridViewRow());

            isParameterMapModified = true;
        }

        /// <summary>
        /// Deletes every selected row except the grid's new-entry row, which cannot be removed.
        /// </summary>
        private void button_DeleteSelected_Click(object sender, EventArgs e)
        {
            //Get whole row
            if (dgv_EditParameters.SelectedRows.Count == 0)
            {
                MessageBox.Show("Please select at least one row first.");
                return;
            }

            List<int> selectedIdxs = new List<int>();
            foreach (DataGridViewRow row in dgv_EditParameters.SelectedRows)
            {
                if (!row.IsNewRow)
                {
                    selectedIdxs.Add(row.Index);
                }
            }
            // Removing in descending order keeps the remaining indices valid. For example, with
            // rows 2 and 5 selected, row 5 goes first and row 2 is still row 2.
            selectedIdxs.Sort((a, b) => { return b.CompareTo(a); });
            foreach (int rowIdx in selectedIdxs)
            {
                dgv_EditParameters.Rows.RemoveAt(rowIdx);
            }

            isParameterMapModified = true;
        }

        /// <summary>
        /// Swaps the one selected row with its neighbour, moving up when upOrDown is true and down
        /// otherwise. Nothing happens at either edge of the grid.
        /// </summary>
        private void MoveRows(bool upOrDown)
        {
            //Ensure only one row is selected
            if (dgv_EditParameters.SelectedRows.Count != 1)
            {
                MessageBox.Show("Please select only one row first.");
                return;
            }

            int srcRowIdx = 0;
            int dstRowIdx = -1;
            DataGridViewRow selectedRow = null;
            // The selection count was checked above, so this loop runs exactly once.
            foreach (DataGridViewRow row in dgv_EditParameters.SelectedRows)
            {
                srcRowIdx = row.Index;
                selectedRow = row;
            }

            // determine destination row index
            if (upOrDown && srcRowIdx > 0)
            {
                dstRowIdx = srcRowIdx - 1;
            }
            else if (!upOrDown && srcRowIdx < dgv_EditParameters.Rows.Count - 1)
            {
                dstRowIdx = srcRowIdx + 1;
                // if destination row is the new row in the grid, don't move anything
                // because that could potentially cause null values in hidden cells
                if (dgv_EditParameters.Rows[dstRowIdx].IsNewRow)
                {
                    dstRowIdx = -1;
                }
            }

            if (dstRowIdx < 0 || selectedRow == null)
            {
                return;
            }

            // The same row object is removed and inserted again. For example, moving row 3 up
            // removes it and puts it back at index 2.
            dgv_EditParameters.Rows.RemoveAt(srcRowIdx);
            dgv_EditParameters.Rows.Insert(dstRowIdx, selectedRow);
            // Selects the moved row and deselects the current cell, so the same row can be moved
            // again at once.
            dgv_EditParameters.Rows[dstRowIdx].Selected = true;
            dgv_EditParameters.CurrentCell.Selected = false;
            isParameterMapModified = true;
        }

        private void button_MoveUp_Click(object sender, EventArgs e)
        {
            MoveRows(true);
        }

        private void button_MoveDown_Click(object sender, EventArgs e)
        {
            MoveRows(false);
        }

        /// <summary>
        /// Replaces the map with names read from a text file. Each name gets its line position as
        /// its value.
        /// </summary>
        private void button_ImportFromFile_Click(object sender, EventArgs e)
        {
            // For example, BuildingNames gives "BuildingList" and FloorNames gives "FloorList".
            // RoomDescriptions contains no "Names", so it is set explicitly.
            var fileNameId = parameterName.ToString().Replace("Names", "List");
            if (parameterName == ParameterMapName.RoomDescriptions)
            {
                fileNameId = "RoomDesc";
            }
            var openDlg = new OpenFileDialog();
            openDlg.CheckFileExists = true;
            openDlg.CheckPathExists = true;
            openDlg.DefaultExt = "txt";
            openDlg.Filter = fileNameId + "|*.txt";
            openDlg.InitialDirectory = uiBase.EntityBll.DocumentFolderPath;
            openDlg.Multiselect = false;
            if (openDlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // If reading fails or the file yields no names, the list stays empty and the current
            // map and grid are kept.
            var paramList = new List<string>();
            try
            {
                var fileName = openDlg.FileName;
                paramList = FileHelper.GetParameterListFromFile(fileName, uiBase.EntityBll.InvalidLayerChars);
                if (paramList.Count == 0)
                {
                    MessageBox.Show("The file " + fileName + " could not be read correctly. It may be empty.");
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show("Cannot import from file: " + exception.Message);
            }

            if(paramList.Count > 0)
            {
                parametersMap.Clear();
                int counter = 0;
                foreach (var param in paramList)
                {
                    parametersMap[param] = counter++;
                }
                LoadParametersMap();
                isParameterMapModified = true;
            }
        }

        /// <summary>
        /// Writes the grid's names to a text file, one per line. Because it reads rows, not the
        /// map, unsaved grid edits are included.
        /// </summary>
        private void button_ExportToFile_Click(object sender, EventArgs e)
        {
            try
            {
                var fileNameId = parameterName.ToString().Replace("Names", "List");
                if (parameterName == ParameterMapName.RoomDescriptions)
                {
                    fileNameId = "RoomDesc";
                }
                var saveDlg = new SaveFileDialog()
                {
                    Filter = fileNameId + "|*.txt",
                    Title = "Save an " + fileNameId + " text File",
                    InitialDirectory = uiBase.EntityBll.DocumentFolderPath,
                    FileName = fileNameId + ".txt"
                };
                if (saveDlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                var fileName = saveDlg.FileName;
                if (fileName != "")
                {
                    using (StreamWriter sw = File.CreateText(fileName))
                    {
                        foreach (DataGridViewRow row in dgv_EditParameters.Rows)
                        {
                            if (!row.IsNewRow)
                            {
                                var param = Convert.ToString(row.Cells[0].Value);
                                if (!string.IsNullOrWhiteSpace(param))
                                {
                                    char invalidChar;
                                    // Names containing a character listed as invalid are logged
                                    // and left out of the file; the rest are trimmed before
                                    // writing.
                                    if (uiBase.EntityBll.HasInvalidLayerChars(param, out invalidChar))
                                    {
                                        // log and skip the line
                                        Helper.Logger.Log($"Invalid character: {invalidChar} in Line {param}\nFile name: {fileName}");
                                    }
                                    else
                                    {
                                        sw.WriteLine(param.Trim());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Cannot export to file: " + ex.Message);
            }
        }

        /// <summary>
        /// Refuses to close while the result is None, which is the state a failed save leaves
        /// behind.
        /// </summary>
        private void EditParametersFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.None)
            {
                e.Cancel = true;
            }
        }
    }
}

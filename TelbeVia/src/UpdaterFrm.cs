/*
 * Lets the user pick a product, a product version and a company code, shows the files of that
 * selection in a grid, and updates them. Choosing a product builds a new UpdateHelper and refills
 * the version list. Each change of version or company code reloads dllDetails through
 * LoadDllDetails and LoadGridData. The Update button first replaces and relaunches the updater
 * itself if a newer one exists, then updates every listed file. UpdateHelper's Notify events drive
 * the per-row icons and the progress bar, and a partial failure can lead to an elevated rerun with
 * the same arguments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TelbeVia
{
    public partial class UpdaterFrm : Form
    {
        /// <summary>
        /// Created anew in cmb_Products_SelectedIndexChanged, so it stays null until a product has
        /// been selected; the Update, log and release-notes handlers assume it exists.
        /// </summary>
        UpdateHelper updateHelper;

        /// <summary>
        /// Rows are added to the grid in this list's order, and UpdHelper_Notify uses DllIndex
        /// directly as a grid row index, so the list and the grid must stay in the same order.
        /// </summary>
        private List<DLLDetails> dllDetails;
        /// <summary>
        /// Taken from the Value of the selected version item and passed to every
        /// UpdateHelper.Update call.
        /// </summary>
        private bool is32Bit = false;
        private string companyCode = string.Empty;
        private string productVersion = string.Empty;

        string appName = string.Empty;

        /// <summary>
        /// Gate for LoadDllDetails; cleared while a product switch refills the version list and
        /// company text so those changes don't each trigger a reload.
        /// </summary>
        bool updateDLLNow = true;

        /// <summary>
        /// Preferred version text, matched as a prefix when a product is selected; UpdaterFrm_Load
        /// clears it, so it only affects the selection made during loading.
        /// </summary>
        public string InitialProductVersion = string.Empty;

        /// <summary>
        /// To Support multiple application
        /// </summary>
        /// <param name="appName">name of the application to update</param>
        public UpdaterFrm(string appName)
        {
            // The given name is matched against the product list in UpdaterFrm_Load to preselect a
            // product.
            InitializeComponent();
            this.appName = appName;
        }

        /// <summary>
        /// Infers the app key from which marker file sits in the folder of the running assembly;
        /// with none found, or on any error, it falls back to the default key set below.
        /// </summary>
        public UpdaterFrm()
        {
            InitializeComponent();

            try
            {
                // automatically detect the app based on dll
                Assembly asm = Assembly.GetExecutingAssembly();
                // Enumerated in insertion order and stops at the first file that exists, so if
                // several are present the earliest entry wins.
                Dictionary<string, string> products = new Dictionary<string, string>()
                {
                    {"BraneNo.dll", "acad"},
                    {"SelreVel.dll", "revit"},
                    {"SELLARIOSketchupUI.exe", "sketchup"}
                };

                string updaterFolder = Path.GetDirectoryName(asm.Location);

                foreach (var pair in products)
                {
                    string productPath = Path.Combine(updaterFolder, pair.Key);
                    if (File.Exists(productPath))
                    {
                        appName = pair.Value;
                        break;
                    }
                }
            }
            catch { }

            // if app name is empty, assume acad
            if (string.IsNullOrWhiteSpace(appName)) { appName = "acad"; }
        }

        /// <summary>
        /// Fired when updater form loaded
        /// </summary>
        private void UpdaterFrm_Load(object sender, EventArgs e)
        {
            // Setting DataSource below raises cmb_Products_SelectedIndexChanged, which creates
            // updateHelper and loads the versions and files, so the product selection step does
            // all the real loading.
            try
            {
                string updateApp = appName;

                // clear existing dropdown
                cmb_Products.DataSource = null;

                // get list of all products
                Dictionary<string, bool> allProducts = UpdateHelper.GetAllProducts();
                // Binding a dictionary yields KeyValuePair<string, bool> items, which is why
                // DisplayMember is "Key" and the selection handlers cast SelectedItem to that
                // type.
                var bs = new BindingSource(allProducts, null);
                cmb_Products.DataSource = bs;
                cmb_Products.DisplayMember = "Key";
                cmb_Products.ValueMember = "Value";

                // FindString is a case-insensitive prefix match and returns -1 when nothing
                // matches, so an unknown app name falls back to the first product.
                int index = cmb_Products.FindString(updateApp);
                cmb_Products.SelectedIndex = index < 0 ? 0 : index;
                cmb_Products.Refresh();

                // add version into the title bar
                var version = Assembly.GetExecutingAssembly().GetName().Version;
                this.Text = $"SELLARIO Updater {version}";

                // Cleared after the initial selection so that switching products later starts at
                // the first version.
                InitialProductVersion = "";
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.ToString(), "BrireZo");
            }
        }

        /// <summary>
        /// Rebuilds the grid from dllDetails and clears the status text; with a null or empty list
        /// the grid is simply left empty.
        /// </summary>
        private void LoadGridData()
        {
            UpdateStatusBarText("");
            dataGridView_DllDetails.Rows.Clear();
            if (dllDetails != null && dllDetails.Count > 0)
            {
                // Sorting by the bool descending puts missing files (true) first; assigning the
                // sorted list back keeps the field's order equal to the row order.
                dllDetails = dllDetails.OrderByDescending(d => d.IsDeleted).ToList();
                foreach (var detail in dllDetails)
                {
                    // add row with filename + version
                    Bitmap img = detail.IsDeleted ? Properties.Resources.PROCESS_MISSING : Properties.Resources.PROCESS_READY;
                    // A blank or whitespace version is shown as a dash.
                    string version = "-";
                    if (!string.IsNullOrWhiteSpace(detail.Version))
                    {
                        version = detail        .Version;
                    }
                    // Rows.Add returns the new row's index, used below to set the tooltips on that
                    // row.
                    int rowIndex = dataGridView_DllDetails.Rows.Add(img, detail.Name, version);

                    // if dll has been deleted, mark it red
                    if (detail.IsDeleted)
                    {
                        dataGridView_DllDetails.Rows[rowIndex].Cells[0].ToolTipText = "File is missing on this computer!";
                        dataGridView_DllDetails.Rows[rowIndex].Cells[1].ToolTipText = "File is missing on this computer!";
                    }
                }
            }

            dataGridView_DllDetails.Refresh();
        }

        /// <summary>
        /// Fetches the file list for the current productVersion and companyCode and redraws the
        /// grid; on any failure it empties the grid and shows the exception text.
        /// </summary>
        private void LoadDllDetails()
        {
            if (!updateDLLNow)
                return;

            try
            {
                // For example, an unselected version leaves productVersion empty; this throw goes
                // to the catch below, which clears the grid and shows the message.
                if (string.IsNullOrWhiteSpace(productVersion))
                {
                    throw new Exception("Failed to get list of DLL Names. The product version cannot be empty");
                }

                this.dllDetails = updateHelper.GetDllNames(productVersion, companyCode);
                LoadGridData();
            }
            catch (Exception ex1)
            {
                // Clearing the list keeps Update from working on files of an earlier selection
                // after a failed load.
                dllDetails?.Clear();
                LoadGridData();

                MessageBox.Show(this, ex1.ToString(), "BrireZo");
            }
        }

        /// <summary>
        /// Download new file(s), overwrite if exist
        /// </summary>
        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                // With no file list loaded there is nothing to update; the finally block still
                // runs.
                if (dllDetails == null) return;

                buttonUpdate.Enabled = false;
                button_OpenLogFile.Visible = false;

                bool needAdmin = false;

                // download updater first
                try
                {
                    // If the list includes the updater and a newer one exists, only it is updated
                    // here and it is relaunched with the same app, version and company arguments;
                    // the remaining files wait for the next press.
                    var updater = dllDetails.FirstOrDefault(dll => dll.Name == "TelbeVia.exe");
                    if (updater != null && updateHelper.IsNewUpdaterAvailable(updater))
                    {
                        MessageBox.Show(this, "A new version of the Updater is available.\n" + 
                            "The Updater will now close and rerun for the latest version.\n" + 
                            "Please press Update again on the new Updater.", "BrireZo");

                        updateHelper.Update(updater, productVersion, companyCode, is32Bit);
                        updateHelper.SaveCompanyCode(companyCode);

                        // Run new updater
                        Process.Start(updater.FullPath, $"\"updater\" \"{appName}\" \"{productVersion}\" \"{companyCode}\"");
                        // Waits two seconds before closing this instance after launching the new
                        // updater.
                        Thread.Sleep(2000);
                        Application.Exit();

                        return;
                    }
                }
                catch (Exception upEx)
                {
                    // A failed self-update is logged and reported, then the normal update of all
                    // files continues.
                    updateHelper.LogErrorMessage(upEx.Message);
                    MessageBox.Show(this, "Failed to run the latest Updater. The update process will resume with the current Updater.", "BrireZo");
                }

                // update all
                foreach (DataGridViewRow dr in dataGridView_DllDetails.Rows)
                {
                    // Every row starts as processing; the Notify handler later swaps in the right
                    // or wrong icon per row.
                    dr.Cells["status"].Value = Properties.Resources.PROCESS_PROCESSING;
                }
                dataGridView_DllDetails.Refresh();
                UpdateStatusBarText("");
                // One progress step per file; UpdHelper_Notify advances it by one for each
                // per-file notification that isn't "start".
                toolStripProgressBar.Maximum = dllDetails.Count;
                // Update reports whether a failure looked like a permissions problem, which
                // chooses between the admin prompt and a plain message below.
                needAdmin = updateHelper.Update(dllDetails, productVersion, companyCode, is32Bit);

                // check all dll version
                int updatedDLLCount = dllDetails.Count(d => d.IsUpdated);
                // For example, 7 of 10 updated gives "Successfully Updated 7/10 files"; failures
                // are counted as entries whose IsUpdated is false.
                UpdateStatusBarText($"Successfully Updated {updatedDLLCount}/{dllDetails.Count} files");
                toolStripProgressBar.Value = 0;

                if (updatedDLLCount < dllDetails.Count)
                {
                    button_OpenLogFile.Visible = true;

                    // With 7 of 10 updated this reads "Could not update 3 files!".
                    string strFinalMessage = $"Could not update {dllDetails.Count - updatedDLLCount} files!\n";
                    strFinalMessage += "Check the log file for detail.\n";

                    // error, need to ask for admin
                    if (needAdmin == true)
                    {
                        strFinalMessage += "\nThere is possible privilege issue.\n\n";
                        strFinalMessage += "Press Yes to try Re-Open the Updater with Administrative Privilege.\n\n";
                        strFinalMessage += "Press No otherwise.\n";

                        // ask question
                        DialogResult result = MessageBox.Show(this, strFinalMessage, "BrireZo", MessageBoxButtons.YesNo);

                        // if response is yes
                        if (result == System.Windows.Forms.DialogResult.Yes)
                        {
                            // If the elevation prompt is declined, Process.Start throws, the empty
                            // catch swallows it and the form stays open.
                            try
                            {
                                // re-run current updater
                                Assembly asm = Assembly.GetExecutingAssembly();
                                string updaterFolder = Path.GetDirectoryName(asm.Location);
                                string updaterPath = Path.Combine(updaterFolder, "TelbeVia.exe");
                                // Uses the same argument layout as the self-update relaunch above.
                                string arguments = $"\"updater\" \"{appName}\" \"{productVersion}\" \"{companyCode}\"";

                                // emulate shell execute to run as admin
                                Process adminProcess = Process.Start(new ProcessStartInfo()
                                {
                                    WorkingDirectory = updaterFolder,
                                    FileName = updaterPath,
                                    Arguments = arguments,
                                    Verb = "runas",
                                    UseShellExecute = true,
                                    CreateNoWindow = false
                                });

                                // must be task/thread so that the exit will get executed later
                                Task.Run(() =>
                                {
                                    // Process.Start with shell execute can return null, hence the
                                    // null check before waiting.
                                    adminProcess?.WaitForExit();
                                });

                                // wait for test/thread to run before exiting
                                Thread.Sleep(2000);
                                Application.Exit();

                                // Leaves without showing a further message; the finally block
                                // still runs.
                                return;
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        MessageBox.Show(this, strFinalMessage, "BrireZo");
                    }
                }

            }
            finally
            {
                // Runs on every exit path, including the early returns, so the button is always
                // re-enabled and the company code saved.
                buttonUpdate.Enabled = true;

                updateHelper.SaveCompanyCode(companyCode);
            }

        }

        /// <summary>
        /// Each version item's key is the version text and its value is the 32-bit flag.
        /// </summary>
        private void cmb_ProductVersion_SelectedIndexChanged(object sender, EventArgs e)
        {
            productVersion = ((KeyValuePair<string, bool>)cmb_ProductVersion.SelectedItem).Key;
            is32Bit = ((KeyValuePair<string, bool>)cmb_ProductVersion.SelectedItem).Value;
            LoadDllDetails();
        }

        private void txt_Company_TextChanged(object sender, EventArgs e)
        {
            // The trimmed text is stored and the file list reloaded on every keystroke.
            companyCode = txt_Company.Text.Trim();
            LoadDllDetails();
        }

        /// <summary>
        /// When users select different products
        /// </summary>
        private void cmb_Products_SelectedIndexChanged(object sender, EventArgs e)
        {
            int selIndex = cmb_Products.SelectedIndex;
            if (selIndex < 0) return;

            // Suppresses the reloads that filling the version list and the company text would
            // fire; one reload happens at the end with the final state.
            updateDLLNow = false;

            // get product and setup update helper
            appName = ((KeyValuePair<string, bool>)cmb_Products.SelectedItem).Key;
            // A fresh helper is built for every product change and Notify is subscribed on that
            // new instance.
            this.updateHelper = new UpdateHelper(appName);
            updateHelper.Notify += UpdHelper_Notify;
            
            // get list of product names
            var allProdNames = updateHelper.GetProductNames();
            var bs = new BindingSource(allProdNames, null);
            cmb_ProductVersion.DataSource = bs;
            cmb_ProductVersion.DisplayMember = "Key";
            cmb_ProductVersion.ValueMember = "Value";

            // select first item
            int index = 0;
            if (!string.IsNullOrWhiteSpace(InitialProductVersion)) {
                // FindString returns -1 when nothing matches; Math.Max turns that into the first
                // version.
                index = Math.Max(0, cmb_ProductVersion.FindString(InitialProductVersion));
            }
            cmb_ProductVersion.SelectedIndex = index;
            cmb_ProductVersion.Refresh();

            // get last company
            txt_Company.Text = updateHelper.GetCompanyCode();

        // Re-enables reloading now that version and company code are in place, then loads once.
        updateDLLNow = true;
            LoadDllDetails();
        }

        // fired when file is updated to display msg
        private void UpdHelper_Notify(object sender, EventArgsString args)
        {
            // A notification with no command is shown as a message box.
            if (string.IsNullOrWhiteSpace(args.Command))
            {
                MessageBox.Show(this, args.Message, "BrireZo");
            }
            else if (args.Command == "dll")
            {
                // "start" only updates the status text; it doesn't move the progress bar.
                if (args.Arguments == "start")
                {
                    UpdateStatusBarText("Updating " + args.Message);
                }
                else if (args.Arguments == "wrong")
                {
                    ((DataGridViewImageCell)dataGridView_DllDetails.Rows[args.DllIndex].Cells["status"]).Value = Properties.Resources.PROCESS_WRONG;
                    ((DataGridViewImageCell)dataGridView_DllDetails.Rows[args.DllIndex].Cells["status"]).ToolTipText = args.Message;
                }
                else if (args.Arguments == "right")
                {
                    ((DataGridViewImageCell)dataGridView_DllDetails.Rows[args.DllIndex].Cells["status"]).Value = Properties.Resources.PROCESS_RIGHT;
                }

                // Any "dll" notification other than "start" advances the progress bar by one,
                // including values other than "wrong" and "right".
                if (args.Arguments != "start")
                {
                    toolStripProgressBar.Increment(1);
                }

                dataGridView_DllDetails.Refresh();
            }
        }

        private void UpdateStatusBarText(string statusMessage)
        {
            // From a non-UI thread the call is re-run on the UI thread through Invoke and then
            // returns.
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate
                {
                    UpdateStatusBarText(statusMessage);
                });

                return;
            }

            try
            {
                toolStripStatusLabel.Text = statusMessage;
                // DoEvents lets the label repaint while the update runs on the UI thread.
                Application.DoEvents();
            }
            catch (Exception) { }
        }

        private void button_OpenLogFile_Click(object sender, EventArgs e)
        {
            // Delegates to the helper for the current product.
            updateHelper.OpenLogFile();
        }

        private void button_WhatsNew_Click(object sender, EventArgs e)
        {
            try
            {
                // Release notes depend on the selected version and company code.
                List<string> releaseNotes = updateHelper.GetReleaseNotes(productVersion, companyCode);

                // The installed UI assembly's version is used to tag its entry in the notes.
                DLLDetails uiDLL = dllDetails.FirstOrDefault(dll => dll.Name == updateHelper.UIDllName);
                if (uiDLL != null && File.Exists(uiDLL.FullPath))
                {
                    // mark current version
                    AssemblyName aName = AssemblyName.GetAssemblyName(uiDLL.FullPath);
                    int index = releaseNotes.FindIndex(x => x.StartsWith("*Release ") && x.Split()[1] == aName.Version.ToString());
                    if (index >= 0) releaseNotes[index] += "\t\t\t(Current Version)";
                }
         
                // build the UI to display all the information
                ReleaseNotesFrm releaseNotesFrm = new ReleaseNotesFrm();
                releaseNotesFrm.SetReleaseNotes(releaseNotes);
                releaseNotesFrm.ShowDialog(this);
            }
            catch(Exception ex)
            {
                // Any failure, including an unloaded file list, is shown as an information box
                // instead of an error.
                MessageBox.Show(this, "Update Information not available " + ex.Message, "SELLARIO Daylight Update", 
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}

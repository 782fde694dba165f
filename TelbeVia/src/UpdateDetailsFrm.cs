/*
 * Checks on load whether the server offers a newer version or missing files for the given product
 * version, and shows the result in one label. The helper and company code from the constructor
 * serve both the check and the update. Update then reports success or the failures that Notify
 * collected during that run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TelbeVia
{
    /// <summary>
    /// "checkupdate": tells whether a newer version or missing files are on the update server for
    /// the product version, and updates all files of that version on request.
    /// </summary>
    public class UpdateDetailsFrm : Form
    {
        UpdateHelper updateHelper;
        string productVersion;
        string companyCode;
        List<string> errorMessages = new List<string>();

        Label lbl_Message;
        Button buttonUpdate;
        Button buttonClose;

        public UpdateDetailsFrm(string appName, string productVersion)
        {
            InitializeComponent();
            this.productVersion = productVersion;
            updateHelper = new UpdateHelper(appName);
            updateHelper.Notify += UpdHelper_Notify;
            // Read once here, this code is used for the check and the update, and is saved after
            // an update.
            companyCode = updateHelper.GetCompanyCode();
        }

        private void InitializeComponent()
        {
            lbl_Message = new Label() { Location = new Point(12, 12), Size = new Size(360, 60) };
            buttonUpdate = new Button() { Text = "Update", Location = new Point(216, 80), Size = new Size(75, 23), Enabled = false };
            buttonClose = new Button() { Text = "Close", Location = new Point(297, 80), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            buttonUpdate.Click += buttonUpdate_Click;
            Controls.AddRange(new Control[] { lbl_Message, buttonUpdate, buttonClose });
            CancelButton = buttonClose;
            ClientSize = new Size(384, 115);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "SELLARIO Software Update";
            Load += UpdateDetailsFrm_Load;
        }

        private void UpdateDetailsFrm_Load(object sender, EventArgs e)
        {
            string latestVersion;
            int result;
            try
            {
                result = updateHelper.CheckForUpdates(productVersion, companyCode, out latestVersion);
            }
            catch (Exception) // with no version given, the product names could not be downloaded
            {
                lbl_Message.Text = "Could not download the dll names. Please check the internet connection.";
                return;
            }
            // A result of 0 means a newer version and 1 means missing files; any other result is
            // worded by whether dllnames.txt reached the global temp folder.
            if (result == 0)
                lbl_Message.Text = string.Format("A New Update {0} is available to download.", latestVersion);
            else if (result == 1)
                lbl_Message.Text = "Some files are missing from the plugin folder.\nPlease Update to get the missing files.";
            else if (!File.Exists(Path.Combine(updateHelper.GlobalTempDllDir, "dllnames.txt"))) // the list was not downloaded
                lbl_Message.Text = "Could not download the dll names. Please check the internet connection.";
            else
                lbl_Message.Text = "Your Software is up to date.";
            // A negative result keeps Update disabled, as does a failed check, which returns
            // before this line.
            buttonUpdate.Enabled = result >= 0;
        }

        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            // Disabling blocks a second run, and clearing drops the notices of any earlier run.
            buttonUpdate.Enabled = false;
            errorMessages.Clear();
            updateHelper.Update(productVersion, companyCode);
            updateHelper.SaveCompanyCode(companyCode);
            lbl_Message.Text = errorMessages.Count == 0 ? "Software is now updated. Please restart to run the latest version."
                : string.Join(Environment.NewLine, errorMessages);
        }

        private void UpdHelper_Notify(object sender, EventArgsString args)
        {
            // Only "dll" notices with "wrong" are counted; the helper raises them during Update.
            if (args.Command == "dll" && args.Arguments == "wrong")
            {
                errorMessages.Add(args.Message);
            }
        }
    }
}

/*
 * Provides the window for viewing and changing the local license record held in
 * LicenseSettings.Instance. On load it reads the settings and fills the fields through
 * LoadLicenseInfo. Refresh, Activate and Deactivate also update the display through that method,
 * and the last two pass in the server's LicenseDetail so no local validation runs. The
 * key-changing handlers first check that the license folder is writable, save any edited key with
 * LicenseSettings.Update, and then call the server. The status strip shows short outcomes, and
 * UpdateStatusMessage sends the longer texts to the error log.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using BridaNex;
using LanraNo;
using LanraNo.Client;

namespace LicenseChecker
{
    public partial class SyraLor : Form
    {
        public SyraLor()
        {
            InitializeComponent();
        }

        private void button_CopyHID_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(this.textBox_HID.Text);
        }

        private void SyraLor_Load(object sender, EventArgs e)
        {
            // LicenseSettings.Load has to finish before LoadLicenseInfo reads
            // LicenseSettings.Instance.
            this.Text = string.Format("Manage License for SELLARIO Daylight for {0}", Helper.GetProductNameString());
            LanraNo.LicenseSettings.Load();
            LoadLicenseInfo();
        }

        /// <summary>
        /// Tests write access by creating and then deleting test.txt in
        /// LicenseHelper.LanraNoFolder. Any exception, not only a denied access, returns false. The
        /// key-update, Activate and Deactivate handlers use this check, but the machine-name
        /// handler does not.
        /// </summary>
        private bool CheckWritePermissions()
        {
            try
            {
                string msbLicenseFolder = LanraNo.LicenseHelper.LanraNoFolder;
                string filePath = Path.Combine(msbLicenseFolder, "test.txt");
                File.WriteAllText(filePath, "sellario write permission test");
                File.Delete(filePath);
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;                
            }
            catch (Exception)
            {
                return false;                
            }
        }

        /// <summary>
        /// When licenseDetail is null, the license is checked locally with ValidateLicenseFile.
        /// Activate and Deactivate pass in the server's result instead. The method clears the
        /// status strip on every call.
        /// </summary>
        private void LoadLicenseInfo(LicenseDetail licenseDetail = null)
        {
            UpdateStatusMessage("");

            textBox_MachineName.Text = LicenseSettings.Instance.MachineName;
            textBox_HID.Text = LicenseSettings.Instance.HardwareId;
            textBox_Key.Text = LicenseSettings.Instance.LicenseKey;

            // A blank or whitespace-only key shows Unknown and disables both Activate and
            // Deactivate, with no validation attempt.
            if (string.IsNullOrWhiteSpace(textBox_Key.Text))
            {
                label_Status.Text = "Unknown";
                button_Activate.Enabled = false;
                button_Deactivate.Enabled = false;
                return;
            }

            // isTrial is true when the key differs from LicenseHelper.TrialLicenseKey. The button
            // therefore reads Activate for other keys and Check for the trial key, and only
            // non-trial keys can enable Deactivate.
            bool isTrial = textBox_Key.Text != LanraNo.LicenseHelper.TrialLicenseKey;
            button_Activate.Text = isTrial ? "Activate" : "Check";


            if(licenseDetail == null)
            {
                licenseDetail = LicenseValidationHelper.ValidateLicenseFile(textBox_HID.Text, textBox_Key.Text.Trim());
            }

            label_Status.Text = licenseDetail.GetStatusMessage();
            bool allowDeactivate = false;
            // Deactivate is enabled only when IsValid(false) holds and the key is not the trial
            // key. Expiry dates are shown as a two-digit day, the full month name and a four-digit
            // year.
            if (licenseDetail.IsValid(false))
            {
                allowDeactivate = isTrial;
                label_Status.Text = string.Format(string.Format("{0}\nLicense Type: {1}\nLicense Expiry Date: {2:dd MMMM yyyy}", label_Status.Text, licenseDetail.LicenseExpiryType, licenseDetail.ExpiryDate));
            }
            button_Activate.Enabled = true;
            button_Deactivate.Enabled = allowDeactivate;
        }

        private void button_UpdateKey_Click(object sender, EventArgs e)
        {
            if (!CheckWritePermissions())
            {
                MessageBox.Show(this, "Please re Run the application As Administrator!");
                return;
            }
            // The trimmed key is written back to the text box so that the box and the stored
            // setting match.
            textBox_Key.Text = textBox_Key.Text.Trim();
            LicenseSettings.Instance.LicenseKey = textBox_Key.Text;

            bool isUpdated = LicenseSettings.Update();
            if (isUpdated == true)
            {
                // Matches the button label rule in LoadLicenseInfo. Deactivate stays disabled
                // until the status is refreshed through Activate or Check.
                string checkMessage = LicenseSettings.Instance.LicenseKey == LanraNo.LicenseHelper.TrialLicenseKey ? "Check":"Activate";
                button_Activate.Text = checkMessage;
                label_Status.Text = "Please press "+ checkMessage + " to get the license status";
                button_Activate.Enabled = true;
                button_Deactivate.Enabled = false;

                // Once the key is saved, the file named after the hardware id with a .license
                // extension is removed from the license folder. For example, hardware id ABC gives
                // ABC.license.
                string fileName = string.Format("{0}.license", LicenseSettings.Instance.HardwareId);
                string licenseFilePath = Path.Combine(LanraNo.LicenseHelper.LanraNoFolder, fileName);            
                if (File.Exists(licenseFilePath))
                {
                    File.Delete(licenseFilePath);
                }
                MessageBox.Show(this, string.Format("{0} is updated successfully", textBox_Key.Text));
            }
            else
            {
                MessageBox.Show(this, "Could not update the license key.\n");
            }            
        }

        private void button_Activate_Click(object sender, EventArgs e)
        {
            if (!CheckWritePermissions())
            {
                MessageBox.Show(this, "Please re-run the application As Administrator!");
                return;
            }

            try
            {
                textBox_Key.Text = textBox_Key.Text.Trim();
                // ActivateLicenseOnServer reads LicenseSettings.Instance, so an edited key is
                // saved first. If that save fails, the method stops before contacting the server.
                if (LicenseSettings.Instance.LicenseKey != textBox_Key.Text)
                {
                    LicenseSettings.Instance.LicenseKey = textBox_Key.Text;
                    bool isUpdated = LicenseSettings.Update();
                    if (!isUpdated)
                    {
                        MessageBox.Show("Could not update the License Key","SELLARIO License Checker");
                        return;
                    }
                }

                var licenseDetail = LicenseValidationHelper.ActivateLicenseOnServer(LicenseSettings.Instance);
                // Any type except Invalid counts as success, and the display is then rebuilt from
                // the server's result rather than revalidated locally.
                if (licenseDetail.LicenseExpiryType != LicenseType.Invalid)
                {
                    LoadLicenseInfo(licenseDetail);
                    UpdateStatusMessage("License activation is complete.");
                    
                }
                else
                {
                    string message = "The license activation failed.\n" + licenseDetail.GetStatusMessage();
                    UpdateStatusMessage("License activation failed.", message);
                    MessageBox.Show(this, message, "Activation Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                // An exception, for example from the server call, is shown to the user and written
                // to the error log.
                string message = ex.Message + "Please check you have Internet access. If problem remains unsolved, Please contact technical support at SELLARIO Software Ltd";
                UpdateStatusMessage("License activation failed.", message);
                MessageBox.Show(this, message, "Activation Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The first text goes to the status strip. The second is written through LogErrorMessage
        /// only when it is non-blank, so status-only calls leave the log untouched.
        /// </summary>
        private void UpdateStatusMessage(string statusMsg, string msgToLog = "")
        {
            this.toolStripStatusLabel1.Text = statusMsg;
            if (!string.IsNullOrWhiteSpace(msgToLog))
            {
                LanraNo.LicenseHelper.LogErrorMessage(msgToLog);
            }
        }

        private void button_Refresh_Click(object sender, EventArgs e)
        {
            LoadLicenseInfo();
        }

        private void button_Deactivate_Click(object sender, EventArgs e)
        {
            if (!CheckWritePermissions())
            {
                MessageBox.Show(this, "Please re Run the application As Administrator!");
                return;
            }

            try
            {
                textBox_Key.Text = textBox_Key.Text.Trim();
                if (LicenseSettings.Instance.LicenseKey != textBox_Key.Text)
                {
                    LicenseSettings.Instance.LicenseKey = textBox_Key.Text;
                    bool isUpdated = LicenseSettings.Update();
                    if (!isUpdated)
                    {
                        MessageBox.Show("Could not update the License Key", "SELLARIO License Checker");
                        return;
                    }
                }
                // This follows the same save-key-first order as Activate, and success likewise
                // requires a Trial or Full type.
                var licenseDetail = LicenseValidationHelper.DeactivateLicenseOnServer(LicenseSettings.Instance);
                if (licenseDetail.LicenseExpiryType == LicenseType.Trial || licenseDetail.LicenseExpiryType == LicenseType.Full)
                {
                    LoadLicenseInfo(licenseDetail);
                    string message = "The records have been updated to unlink the license key from this machine.\n";
                    message += "The license key can now be used on another machine.\n";
                    // The success message is also passed to the error log. The closing instruction
                    // is appended after logging, so it appears only in the message box.
                    UpdateStatusMessage("Deactivation Successful.", message);
                    message += "Please close all SELLARIO dialogs now";
                    MessageBox.Show(this, message, "Deactivation Successful");
                }
                else
                {
                    label_Status.Text = licenseDetail.GetStatusMessage();
                    string message = "The license de-activation failed.\n" + licenseDetail.GetStatusMessage() + "Please contact technical support at SELLARIO Survey Software Ltd";
                    UpdateStatusMessage("Deactivation Failed!", message);
                    MessageBox.Show(this, message, "Deactivation Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
            catch (Exception ex)
            {
                // On an exception, the stack trace rather than the message is logged and shown to
                // the user.
                UpdateStatusMessage("Deactivation Failed!", "Deactivation Error!\n" + ex.StackTrace);

                MessageBox.Show(this, ex.StackTrace, "Deactivation Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void button_OpenLog_Click(object sender, EventArgs e)
        {
            // Looks for LanraNoErrorLog.txt in Helper.GetTempFolder and opens it in Notepad. If
            // the file does not exist, the user is told the log is empty.
            string logFile = Path.Combine(Helper.GetTempFolder(), "LanraNoErrorLog.txt");
            if (File.Exists(logFile))
            {
                Process.Start("notepad.exe", logFile);
            }
            else
            {
                MessageBox.Show("The log file is empty.");
            }
        }

        private void button_UpdateMachineName_Click(object sender, EventArgs e)
        {
            // Saves the trimmed machine name with no write-permission check first, and reports
            // only a failed save.
            textBox_MachineName.Text = textBox_MachineName.Text.Trim();
            LicenseSettings.Instance.MachineName = textBox_MachineName.Text;

            bool isUpdated = LicenseSettings.Update();
            if (isUpdated == false)
            {
                MessageBox.Show(this, "Could not update the machine name.\n");
            }
        }
    }
}

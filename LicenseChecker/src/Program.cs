/*
 * Serves as both a windowed license manager and a command-line tool, depending on how many
 * arguments it receives. With fewer than three arguments it opens the SyraLor form, and a named
 * mutex allows only one window at a time. With three or more it loads LicenseSettings and runs one
 * command: getLicenseDetail, activateLicense, deActivateLicense or updateLicenseKey. Each command
 * reports its result as an integer exit code, and status text goes through
 * LicenseHelper.WriteLicenseStatus.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BridaNex;
using LanraNo;
using LanraNo.Client;

namespace LicenseChecker
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // Runs before either mode starts, so the GUI and the commands both format numbers
            // under the same thread setting.
            Helper.SetDefaultThreadNumberDecimalSeparator();

            // A null array or one holding fewer than three items selects the GUI, so two arguments
            // still open the window.
            if (args == null || args.Length < 3)
            {
                // The mutex name includes the product name string, so each product name gets its
                // own single-instance lock.
                string processName = string.Format("Manage License for SELLARIO Daylight for {0}", Helper.GetProductNameString());
                using (Mutex mutex = new Mutex(false, processName))
                {
                    // A zero timeout makes WaitOne return at once rather than block when another
                    // instance already holds the mutex.
                    if (mutex.WaitOne(0, false))
                    {
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);
                        Application.Run(new SyraLor());
                        // Reached after the form closes, so a GUI session exits with 1.
                        return 1;
                    }
                    else
                    {
                        // Another instance holds the mutex, so this one looks for a different
                        // process with the same name, brings its main window to the front, and
                        // then exits with 0.
                        Process current = Process.GetCurrentProcess();
                        foreach (Process process in Process.GetProcessesByName(current.ProcessName))
                        {
                            if (process.Id != current.Id)
                            {
                                Helper.SetForegroundWindow(process.MainWindowHandle);
                                break;
                            }
                        }
                    }
                }
                return 0;
            }

            string command = args[0];
            string outputPath = args[1];
            string licenseKey = args[2];

            // Must run before any command reads or writes LicenseSettings.Instance.
            LicenseSettings.Load();

            if (command == "getLicenseDetail")
            {
                try
                {
                    // In this command the second argument receives the hardware id and the third
                    // is used as a file path for the stored license key, not as a key.
                    File.WriteAllText(outputPath, LicenseSettings.Instance.HardwareId);
                    File.WriteAllText(licenseKey, LicenseSettings.Instance.LicenseKey);
                    // The exit code comes from GetLicenseStatus, which gives 0 or -1. A failure
                    // while writing either file gives 1.
                    return GetLicenseStatus(LicenseSettings.Instance.HardwareId, LicenseSettings.Instance.LicenseKey);
                }
                catch(Exception ex)
                {
                    LicenseHelper.LogErrorMessage("Failed to save hardware id to file" + ex.Message);
                    return 1;
                }
            }

            if(command == "activateLicense")
            {
                try
                {
                    // ActivateLicenseOnServer reads the key from LicenseSettings.Instance, so a
                    // new key has to be stored there first. Update runs only when the key has
                    // changed.
                    if (LicenseSettings.Instance.LicenseKey != licenseKey)
                    {
                        LicenseSettings.Instance.LicenseKey = licenseKey;
                        LicenseSettings.Update();
                    }


                    int returnValue;
                    string message;
                    var licenseDetail = LicenseValidationHelper.ActivateLicenseOnServer(LicenseSettings.Instance);
                    // Success here depends on IsValid(false) and gives 0. An invalid result gives
                    // -1, and an exception gives 1.
                    if (licenseDetail.IsValid(false))
                    {
                        returnValue = 0;
                        message = string.Format(string.Format("{0}\nLicense Type: {1}\nLicense Expiry Date: {2}", licenseDetail.GetStatusMessage(), licenseDetail.LicenseExpiryType, licenseDetail.ExpiryDate));
                    }
                    else
                    {
                        message = "The license activation failed.\n" + licenseDetail.GetStatusMessage() + ".";
                        returnValue = -1;
                    }
                    LicenseHelper.WriteLicenseStatus(message);
                    return returnValue;
                }
                catch (Exception ex)
                {
                    LicenseHelper.LogErrorMessage("Failed to activate license" + ex.Message);
                    return 1;
                }
            }

            if(command== "deActivateLicense")
            {
                try
                {
                    int returnValue;
                    string message;
                    var licenseDetail = LicenseValidationHelper.DeactivateLicenseOnServer(LicenseSettings.Instance);
                    // Deactivation counts as successful only when the returned type is Trial or
                    // Full. Any other type gives -1.
                    if (licenseDetail.LicenseExpiryType == LicenseType.Trial || licenseDetail.LicenseExpiryType == LicenseType.Full)
                    {
                        returnValue = 0;
                        message = "The records have been updated to unlink the license key from this machine. The license key can now be used on another machine.";
                    }
                    else
                    {                        
                        message = "The license de-activation failed.\n" + licenseDetail.GetStatusMessage();
                        returnValue = -1;
                    }
                    LicenseHelper.WriteLicenseStatus(message);
                    return returnValue;
                }
                catch (Exception ex)
                {
                    LicenseHelper.LogErrorMessage("Failed to deactivate license " + ex.Message);
                    return 1;
                }
            }

            if(command == "updateLicenseKey")
            {
                try
                {
                    LicenseSettings.Instance.LicenseKey = licenseKey;
                    // Saves the key without contacting the server and returns 0 or -1 depending on
                    // whether Update succeeded. Unlike the other commands, an exception also gives
                    // -1 here.
                    return LicenseSettings.Update() ? 0 : -1;
                }
                catch(Exception ex)
                {
                    LicenseHelper.LogErrorMessage("Failed to update license key " + ex.Message);
                    return -1;
                }                
            }
            // An unrecognised command name exits with 1.
            return 1;
        }

        /// <summary>
        /// Checks the license locally with ValidateLicenseFile and writes the status message.
        /// Expiry details are appended to the message unless the type is Invalid. It returns 0 once
        /// the status is written, whatever the license state, and -1 when an exception occurs,
        /// writing the error text to both the log and the status output.
        /// </summary>
        private static int GetLicenseStatus(string hardwareId, string licenseKey)
        {
            try
            {
                var licenseDetail = LicenseValidationHelper.ValidateLicenseFile(hardwareId, licenseKey);
                string licenseStatusText =  licenseDetail.GetStatusMessage();
                if (licenseDetail.LicenseExpiryType != LicenseType.Invalid)
                {
                    licenseStatusText = string.Format(string.Format("{0}\nLicense Type: {1}\nLicense Expiry Date: {2}", licenseStatusText, licenseDetail.LicenseExpiryType, licenseDetail.ExpiryDate));
                }
                LicenseHelper.WriteLicenseStatus(licenseStatusText);
                return 0;
            }
            catch (Exception ex)
            {
                LicenseHelper.LogErrorMessage("Failed to get license status" + ex.Message);
                LicenseHelper.WriteLicenseStatus("Failed to get license status" + ex.Message);
                return -1;
            }
        }
    }
}

/*
 * Entry point of an updater with two modes: fewer than two arguments open the UpdaterFrm window,
 * optionally for the app named in the first argument, while two or more are read as command, app
 * name, an optional path or name, and an optional orgCode. UpdateHelper does the work and raises
 * Notify events. Their handler collects "dll"/"wrong" messages into errorMessages, which decide
 * the result text and the update exit code. ShowErrorMessages reports results, writing them to a
 * file because command mode keeps message boxes off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace TelbeVia
{
    static class Program
    {
        /// <summary>
        /// Starts false and is set false again in command mode, so ShowErrorMessages writes to the
        /// file rather than showing a box.
        /// </summary>
        private static bool showErrorsOnMessageBox = false;

        /// <summary>
        /// Shared between Main and the Notify handler. It is filled only by UpdateHelper_Notify and
        /// replaced with a fresh list before each command runs.
        /// </summary>
        private static List<string> errorMessages = new List<string>();

        [STAThread]
        static int Main(string[] args)
        {
            if (args == null || args.Length < 2)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                UpdaterFrm tempFrm;
                if (args == null || args.Length == 0)
                {
                    tempFrm = new UpdaterFrm();
                }
                else
                {
                    tempFrm = new UpdaterFrm(args[0]);
                }
                Application.Run(tempFrm);
            }
            else if (args.Length >= 2)
            {
                string command = args[0];
                string appName = args[1];
                // The optional third argument means different things per command: a file path for
                // update and checkupdate, a product name for checklatest, a version for updater.
                string filePath = args.Length > 2 ? args[2] : string.Empty;
                string orgCode = args.Length > 3 ? args[3] : string.Empty;
                showErrorsOnMessageBox = false;
                // Lower-cased before UpdateHelper is built, so the "autocad", "acad" and
                // "sketchup" checks match any input casing.
                appName = appName.ToLower();

                UpdateHelper updateHelper = new UpdateHelper(appName);
                // Subscribed before any helper call, so messages raised by GetCompanyCode or
                // Update are captured.
                updateHelper.Notify += UpdateHelper_Notify;
                errorMessages = new List<string>();

                if (String.IsNullOrEmpty(orgCode))
                {
                    orgCode = updateHelper.GetCompanyCode();
                }

                if (command == "update")
                {
                    updateHelper.Update(filePath, orgCode);
                    if (appName == "autocad" || appName == "acad")
                    {
                        // Saved even when errors were collected, since this runs before
                        // errorMessages is checked.
                        updateHelper.SaveCompanyCode(orgCode);
                    }

                    string updateMessage;
                    if (errorMessages.Count == 0)
                    {
                        updateMessage = String.Format("Software is now updated. Please restart the {0} to run the latest version.", appName);
                    }
                    else
                    {
                        updateMessage = string.Join(Environment.NewLine, errorMessages);
                    }
                    ShowErrorMessages(updateHelper, appName, updateMessage);
                    // The exit code is the number of collected errors, so 0 means a clean update.
                    // Every other path falls through to return 1.
                    return errorMessages.Count;
                }
                else if (command == "checkupdate")
                {
                    UpdateDetailsFrm updateDetailsFrm = new UpdateDetailsFrm(appName, filePath);
                    updateDetailsFrm.ShowDialog();
                }
                else if (command == "checklatest")
                {
                    if (String.IsNullOrWhiteSpace(filePath))
                    {
                        var names = updateHelper.GetProductNames();
                        // With no name given, the first key of GetProductNames is used, or "" if
                        // it returns none.
                        filePath = names.Count > 0 ? names.Keys.ElementAt(0) : "";
                    }

                    List<DLLDetails> docResult = updateHelper.GetDllNames(filePath, orgCode);
                    string message = updateHelper.GetMessageForVersionAvailability(docResult);
                    // An empty message means nothing to report. Only sketchup then gets an
                    // explicit up-to-date text, and other apps write no file.
                    if (string.IsNullOrWhiteSpace(message))
                    {
                        if (appName == "sketchup")
                        {
                            message = "Your Software is up to date.";
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(message))
                    {
                        DLLDetails uIDllDetails = docResult.FirstOrDefault(dll => dll.Name == updateHelper.UIDllName);
                        if (uIDllDetails != null && File.Exists(uIDllDetails.FullPath))
                        {
                            var uIDllName = AssemblyName.GetAssemblyName(uIDllDetails.FullPath);
                            message += string.Format(" Current Version: {0}", uIDllName.Version);
                        }
                        ShowErrorMessages(updateHelper, appName, message);
                    }
                }
                else if (command == "updater")
                {
                    var tempUpdaterFrm = new UpdaterFrm(appName);
                    if (!String.IsNullOrWhiteSpace(filePath))
                    {
                        // Here the third argument is a version string.
                        tempUpdaterFrm.InitialProductVersion = filePath;
                    }
                    tempUpdaterFrm.ShowDialog();
                }
                else
                {
                    ShowErrorMessages(updateHelper, appName, "Unknown method call for " + command);
                }
            }
            // Reached by GUI mode and by every command except update, even on success.
            return 1;
        }

        private static void ShowErrorMessages(UpdateHelper updateHelper, string appName, string msg)
        {
            try
            {
                // Results go to telbeviar.txt in the helper's temp folder unless message boxes are
                // turned on.
                if (!showErrorsOnMessageBox)
                {
                    string txtFile = Path.Combine(updateHelper.TempDllDir, "telbeviar.txt");
                    File.WriteAllText(txtFile, msg);
                }
                else
                {
                    MessageBox.Show(msg);
                }
            }
            catch { }
        }

        /// <summary>
        /// Only "dll" events with Arguments "wrong" are kept, and each Message becomes one line of
        /// the update result.
        /// </summary>
        private static void UpdateHelper_Notify(object sender, EventArgsString args)
        {
            if (String.IsNullOrWhiteSpace(args.Command))
            {
                return;
            }

            if (args.Command == "dll")
            {
                if (args.Arguments == "wrong")
                {
                    errorMessages.Add(args.Message);
                }
            }
        }
    }
}

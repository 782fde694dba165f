/*
 * Decides at startup whether the program is licensed, optionally showing a splash window that
 * reports progress while the check runs. ValidateLicense loads the licence settings, hands the
 * decision to ValidateSoftwareLicense, turns any non-valid result into an exception, and routes
 * all failures through one catch that logs them and, when an owner was given, tells the user and
 * opens the licence manager. The static flag LicenseNeedsOnlineValidation is shared between calls:
 * it gates the splash and is cleared after a successful non-trial check, so the splash is no
 * longer shown once it is cleared.
 */
using System;
using System.Linq;

using System.ServiceModel;
using System.Windows.Forms;
using ZENVELOR.CommonForms;
using DrasaVan.Notification;
using LanraNo.Client;
using LanraNo;

namespace ZENVELOR.Client
{
    public class LicenseValidationClient
    {
        /// <summary>
        /// Accepts a WinForms Form, a WPF Window, any other object or null as owner, and returns
        /// true only when the licence status is Valid.
        /// </summary>
        public static bool ValidateLicense(Object owner)
        {
            bool isLicensedValidated = false;

            //Form
            Form ownerForm = null;

            //Logger
            Events loggerEvent = new Events();

            //Validate License
            SplashFrm activationMessageFrm = null;
            try
            {
                // A disposed Form gets no splash, because it fails the first test and is still a
                // Form, so the second branch is skipped too.
                if (LicenseNeedsOnlineValidation)
                {
                    //Open Splash Screen
                    ownerForm = owner as Form;
                    if (ownerForm != null && !ownerForm.IsDisposed)
                    {
                        activationMessageFrm = new SplashFrm(loggerEvent, ownerForm.Location, ownerForm.Width);
                        activationMessageFrm.Show(ownerForm);
                    }
                    else if (owner != null && !(owner is Form))
                    {
                        // Only a non-Form owner reaches this helper, which returns null unless the
                        // owner is a WPF Window.
                        activationMessageFrm = ShowSplashAtWindow(owner, loggerEvent);
                    }

                }

                loggerEvent.OnNotify(null, "Checking License ...");
                loggerEvent.OnNotify(null, "Please wait ...");

                // Must run before ValidateSoftwareLicense, which reads the hardware ID, key and
                // product type from LicenseSettings.Instance.
                LicenseSettings.Load();
                LicenseDetail license = ValidateSoftwareLicense(loggerEvent);
                if(license.StatusCode == LicenseCode.Valid)
                {
                    loggerEvent.OnNotify(null, "License Validation Successful");
                    // The trial key leaves the flag set, so every trial run shows the splash and
                    // goes back to the server.
                    if (LicenseSettings.Instance.LicenseKey != LicenseHelper.TrialLicenseKey)
                    {
                        LicenseNeedsOnlineValidation = false;
                    }
                    // Returning here still runs the finally block, so the splash closes on success
                    // as well.
                    return true;
                }
                else
                {
                    loggerEvent.OnNotify(null, "License Validation Unsuccessful.");
                    // Throwing sends an invalid licence down the same catch path as unexpected
                    // errors; the null-coalescing guard keeps the message from being null.
                    throw new Exception(license.GetStatusMessage() ?? "");
                }

            }
            catch (Exception ex)
            {
                //There are some issue with running the program, open License Manager for user to verify and configure
                String message = "License Validation Unsuccessful.\n" + ex.Message + "\n";
                LicenseHelper.LogErrorMessage(message);
                // With a null owner a failure is only logged and the method quietly returns false.
                if(owner != null)
                {
                    message += "The dialog will now close and Manage License dialog will open.\n";
                    System.Windows.Forms.MessageBox.Show(message, "License Validation", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    AboutFrm.OpenLicenseManager(true, null);
                }
            }
            finally
            {
                if (activationMessageFrm != null)
                {
                    activationMessageFrm.Close();
                }
            }
            // Reached only after the catch block has handled a failure.
            return false;
        }

        // The WPF window is named only here, so ValidateLicense runs where WPF is missing.
        private static SplashFrm ShowSplashAtWindow(Object owner, Events loggerEvent)
        {
                        SplashFrm activationMessageFrm = null;
                        // Any owner that is not a WPF Window yields null, so no splash is shown.
                        if (owner is System.Windows.Window ownerWindow)
                        {
                            // WPF positions are doubles and the casts truncate them, for example a
                            // Left of 120.7 becomes 120.
                            activationMessageFrm = new SplashFrm(loggerEvent, new System.Drawing.Point((int)ownerWindow.Left, (int)ownerWindow.Top), (int)ownerWindow.Width);
                            activationMessageFrm.Show();
                        }
                        return activationMessageFrm;
        }

        /// <summary>
        /// Starts true, so the first call in a process shows the splash.
        /// </summary>
        internal static bool LicenseNeedsOnlineValidation = true;

        /// <summary>
        /// Trial keys always go to the server. Other keys try the local licence file first and use
        /// the server only when that fails. Callers rely on StatusCode being LicenseCode.Valid.
        /// </summary>
        public static LicenseDetail ValidateSoftwareLicense(Events loggerEvent)
        {

            LicenseDetail licenseDetail = null;

            //Local variable
            String hardwareId = LicenseSettings.Instance.HardwareId;
            String licenseKey = LicenseSettings.Instance.LicenseKey;
            String productType = LicenseSettings.Instance.ProductType;
            // A null logger is replaced so the notify calls below need no null checks.
            if (loggerEvent == null)
            {
                loggerEvent = new Events();
            }
            loggerEvent.OnNotify(null, "License Key: " + licenseKey);
            loggerEvent.OnNotify(null, "Hardware ID: " + hardwareId);

            //Validate License
            try
            {
                String message = "";
                //Check if Trial license
                if (licenseKey == LicenseHelper.TrialLicenseKey)
                {
                    loggerEvent.OnNotify(null, "Validating Trial license with the SELLARIO license server. Please wait ...");
                    licenseDetail = LicenseValidationHelper.ActivateLicenseOnServer(LicenseSettings.Instance);
                    message = licenseDetail.GetStatusMessage();
                }
                else
                {
                    //Local Validation
                    loggerEvent.OnNotify(null, "Checking License File ... ");

                    //Validate License offline
                    LicenseDetail licenseFileDetail = LicenseValidationHelper.ValidateLicenseFile(hardwareId, licenseKey);
                    loggerEvent.OnNotify(null, String.Format("License Code: {0}", licenseFileDetail.StatusCode));
                    // If the local file is Valid, its result is used as is. If it is Expired,
                    // there is no server retry and the user is asked to activate. Any other status
                    // triggers a server check.
                    if (licenseFileDetail.StatusCode != LicenseCode.Valid)
                    {
                        if (licenseFileDetail.StatusCode != LicenseCode.Expired)
                        {
                            //Online Validation
                            loggerEvent.OnNotify(null, "Re-Validating license with the SELLARIO license server. Please wait ... ");
                            licenseDetail = LicenseValidationHelper.ActivateLicenseOnServer(LicenseSettings.Instance);
                            // If the server reports an expired licence type, the local file result
                            // is kept instead, and that result is already known not to be Valid.
                            if(licenseDetail.LicenseExpiryType == LicenseType.Expired)
                            {
                                loggerEvent.OnNotify(null, "License Re-Validation failed! " + licenseDetail.GetStatusMessage());
                                licenseDetail = licenseFileDetail;
                            }

                            //Check The validation code to make sure it is a valid license
                            if (licenseDetail.StatusCode == LicenseCode.Valid)
                            {
                                licenseDetail.StatusCode = LicenseCode.Valid;
                            }
                            message = licenseDetail.GetStatusMessage();
                        }
                        else
                        {
                            licenseDetail = licenseFileDetail;
                            message = licenseDetail.GetStatusMessage() + "\nPlease Activate from the License Manager.";
                        }

                    }
                    else
                    {
                        // The message stays empty here, which does not matter because the failure
                        // logging below is skipped for a valid licence.
                        licenseDetail = licenseFileDetail;
                    }

                }
                // On failure this logs the status message and the hardware ID and key pair, and
                // also shows the message on the splash.
                if (licenseDetail == null || licenseDetail.StatusCode != LicenseCode.Valid)
                {

                    //Info might be valuable when diagnosing issues
                    LicenseHelper.LogErrorMessage(message);
                    LicenseHelper.LogErrorMessage(String.Format("Hardware ID: {0}, License Key: {1}", hardwareId, licenseKey));

                    loggerEvent.OnNotify(null, message);
                }
            }
            catch (ActionNotSupportedException)
            {
                licenseDetail = new LicenseDetail();
                licenseDetail.StatusCode = LicenseCode.Invalid;

                //Info might be valuable when diagnosing issues
                LicenseHelper.LogErrorMessage(licenseDetail.GetStatusMessage());

            }
            catch (Exception ex)
            {
                // Same as above, but the exception text is appended to the log entry. In both
                // cases the method returns a result instead of throwing, so the caller takes its
                // failure path.
                licenseDetail = new LicenseDetail();
                licenseDetail.StatusCode = LicenseCode.Invalid;

                //Info might be valuable when diagnosing issues
                LicenseHelper.LogErrorMessage(licenseDetail.GetStatusMessage() + ex.Message);
            }
            // Every branch assigns a detail, and a null from a helper would throw on its first use
            // and land in the general catch, so the value returned here is never null.
            return licenseDetail;
        }
    }

}

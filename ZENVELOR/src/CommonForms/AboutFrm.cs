using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ZENVELOR.Properties;
using ZENVELOR.WPFControls.View.ApplicationSettings;
using DrasaVan.BusinessLayer.Settings;

namespace ZENVELOR.CommonForms
{
    public partial class AboutFrm : Form
    {
        public AboutFrm()
        {
            InitializeComponent();
        }

        private void AboutFrm_Load(object sender, EventArgs e)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));
            var company = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCompanyAttribute));
            var product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
            var version = assembly.GetName().Version;

            label_VersionInfo.Text = string.Format("{0}\n\nVersion: {1}\nDate: {2}\nCompany: {3}\n",
                                   product.Product + " For " + BridaNex.Helper.GetProductNameString(),
                                   version.ToString(),
                                    RetrieveLinkerTimestamp().ToString("MMMM dd, yyyy"), 
                                    company.Company
                                   );

            label_Copyright.Text = copyright.Copyright;
            pictureBox1.Image = Resources.SELLARIOLogo;

            LoadLicenseType();
        }

        /// <summary>
        /// Reads the build time from the Portable Executable header of the calling assembly's file:
        /// the 32-bit value at byte 60 gives where the PE header starts, and the linker timestamp
        /// lies 8 bytes past it as seconds since 1970. If that offset is 128, bytes 136 to 139 are
        /// read; an offset beyond the 2048-byte buffer makes BitConverter throw.
        /// </summary>
        private DateTime RetrieveLinkerTimestamp()
        {
            string filePath = System.Reflection.Assembly.GetCallingAssembly().Location;
            const int c_PeHeaderOffset = 60;
            const int c_LinkerTimestampOffset = 8;
            byte[] b = new byte[2048];
            System.IO.Stream s = null;

            try
            {
                s = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                s.Read(b, 0, 2048);
            }
            finally
            {
                // The null check covers a constructor that threw before s was set; closing in
                // finally frees the file handle even when Read fails.
                if (s != null)
                {
                    s.Close();
                }
            }

            int i = System.BitConverter.ToInt32(b, c_PeHeaderOffset);
            int secondsSince1970 = System.BitConverter.ToInt32(b, i + c_LinkerTimestampOffset);
            System.DateTime dt = new System.DateTime(1970, 1, 1, 0, 0, 0);
            dt = dt.AddSeconds(secondsSince1970);
            // Shifts the UTC time by the local offset for that moment so the label shows local
            // time; the DateTime kind stays Unspecified.
            dt = dt.Add(System.TimeZone.CurrentTimeZone.GetUtcOffset(dt));
            return dt;
        }




        #region License Manager

        private void LoadLicenseType()
        {
            var productName = BridaNex.Helper.GetProductName();

            var useSoftwareLicense = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.UseSoftwareLicense;

            // Both radio buttons are hidden, so the user cannot switch modes from this form.
            radioButton_LicenseKey.Visible = radioButton_Dongle.Visible  = false;

            

            // The override lives only in the local variable and is not saved. Because the designer
            // already checks the key button, assigning true raises no CheckedChanged, so the
            // stored flag stays as found while the caption always reads "Manage License".
            if (!useSoftwareLicense)
            {
                // Force it to be software license
                useSoftwareLicense = true;

            }

            radioButton_LicenseKey.Checked = useSoftwareLicense;
            radioButton_Dongle.Checked = !useSoftwareLicense;

			button_ManageLicense.Text = "Manage " + (useSoftwareLicense ? "License" : "Dongle");
        }

        /// <summary>
        /// The flag is assigned before the other two calls so both run against the new mode.
        /// </summary>
        private void ResetLicenseServerAddress(bool useSoftwareLicense)
        {
            DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.UseSoftwareLicense = useSoftwareLicense;
            DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.GetLicenseServerAddress();
            DrasaVan.BusinessLayer.Settings.Settings.Update();
        }

        private void radioButton_Dongle_CheckedChanged(object sender, EventArgs e)
        {
            // A switch raises CheckedChanged on both buttons; the Checked guard lets only the
            // newly checked one act, and the flag test skips the write when the stored mode
            // already matches.
            if (radioButton_Dongle.Checked)
            {

                if (DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.UseSoftwareLicense == true)
                {
                    button_ManageLicense.Text = "Manage Dongle";

                    ResetLicenseServerAddress(false);
                }
            }
        }

        private void radioButton_LicenseKey_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton_LicenseKey.Checked)
            {

                if (DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.UseSoftwareLicense == false)
                {
                    button_ManageLicense.Text = "Manage License";

                    ResetLicenseServerAddress(true);
                }
            }

        }

        public void button_ManageLicense_Click(object sender, EventArgs e)
        {

            OpenLicenseManager(DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.UseSoftwareLicense, this);
        }

        public static void OpenLicenseManager(bool useSoftwareLicense, Form parentForm = null)
        {
            // The path is the folder of the assembly holding this code plus the file name; the
            // shell starts it and the call does not wait for it to exit.
            Process.Start(new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "LicenseChecker.exe")) { UseShellExecute = true });
        }
        #endregion
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using ZENVELOR.Controls;
using ZENVELOR.UIBase;

namespace ZENVELOR.CommonForms
{
    /// <summary>
    /// The settings dialog: the product's project settings control (uiBase.ProjectSettingsForm)
    /// and application settings control (uiBase.UserSettingsForm) on two tabs. OK and Apply save
    /// both; closing reads back what was saved. Only one such form is open at a time (found by its Name).
    /// </summary>
    public class ProjectAndAppSettingsForm : Form
    {
        private readonly ZENVELORBase uiBase;
        private readonly TabControl tabControl_Settings = new TabControl { Dock = DockStyle.Fill };

        public ProjectAndAppSettingsForm(ZENVELORBase uiBase)
        {
            this.uiBase = uiBase;
            Name = "ProjectAndAppSettingsForm";
            Text = "Settings";
            Size = new Size(760, 820);
            StartPosition = FormStartPosition.CenterScreen;

            AddTab("Project Settings", uiBase.ProjectSettingsForm);
            AddTab("Application Settings", uiBase.UserSettingsForm);

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var apply = new Button { Text = "Apply" };
            var ok = new Button { Text = "OK" };
            cancel.Click += (s, e) => Close();
            apply.Click += (s, e) => SaveSettings();
            ok.Click += (s, e) => { if (SaveSettings()) Close(); };
            buttons.Controls.AddRange(new Control[] { cancel, apply, ok });
            CancelButton = cancel;
            Controls.Add(tabControl_Settings);
            Controls.Add(buttons);
        }

        private void AddTab(string title, UserSettingsBaseControl settingsControl)
        {
            if (settingsControl == null)
                return;
            settingsControl.Dock = DockStyle.Fill;
            settingsControl.SetApplyButtonVisibility(false);
            var page = new TabPage(title);
            page.Controls.Add(settingsControl);
            tabControl_Settings.TabPages.Add(page);
        }

        /// <summary>
        /// Shows the project settings (0) or the application settings (1).
        /// </summary>
        public void SetActiveSettings(int index)
        {
            if (index >= 0 && index < tabControl_Settings.TabCount)
                tabControl_Settings.SelectedIndex = index;
        }

        /// <summary>
        /// Saves the project settings, then the application settings; false when one of them
        /// refused its values.
        /// </summary>
        private bool SaveSettings()
        {
            bool saved = uiBase.ProjectSettingsForm?.Save() ?? true;
            return (uiBase.UserSettingsForm?.Save() ?? true) && saved;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The settings controls belong to uiBase and are shown again next time, so they are not
            // destroyed (the project settings control then reads back the saved project settings and
            // material library): that is done here, so a cancelled change (a climate file picked) is dropped.
            foreach (TabPage page in tabControl_Settings.TabPages)
                page.Controls.Clear();
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Load();
            DrasaVan.BusinessLayer.Settings.MaterialLibrary.Load();
            base.OnFormClosed(e);
        }
    }
}

/*
 * Copies the register settings singleton into this tab's text boxes and check boxes, and copies
 * them back on Save. The constructor builds the XAML controls and fills them at once, so the tab
 * opens showing the stored values. Save reads each control back into RegisterSettings.Instance and
 * calls RegisterSettings.Update once, after every property is set.
 */
using System.Windows.Controls;
using ZENVELOR.UIBase;
using ZENVELORHelper;
using DrasaVan.BusinessLayer.Settings;

namespace ZENVELOR.Controls
{
    /// <summary>
    /// Register tab of the application settings (RegisterSettings); ApplicationSettingsCtrl hosts
    /// it and calls Populate and Save.
    /// </summary>
    public partial class RegisterSettingsCtrl : UserControl
    {
        private readonly ZENVELORBase uiBase;

        public RegisterSettingsCtrl(ZENVELORBase uiBase)
        {
            // InitializeComponent creates the named controls that Populate writes to, so it has to
            // run before Populate.
            InitializeComponent();
            this.uiBase = uiBase;
            Populate();
        }

        public void Populate()
        {
            var s = RegisterSettings.Instance;
            textBox_FloorHeightTolerance.Text = s.FloorHeightTolerance.ToString();
            textBox_WindowDetectionTolerance.Text = s.WindowDetectionTolerance.ToString();
            textBox_FacadeNamePrefix.Text = s.FacadeNamePrefix;
            checkBox_FacadeAutoNaming.IsChecked = s.FacadeAutoNaming;
            textBox_StairWph.Text = s.StairWorkingPlaneHeight.ToString();
            textBox_StairGridSpacing.Text = s.StairGridSpacing.ToString();
            textBox_StairRoomTypes.Text = s.StairRoomTypes;
            checkBox_AddLabels.IsChecked = s.AddLabels;
            checkBox_AutoUnRegisterRoomWindows.IsChecked = s.AutoUnRegisterRoomWindows;
            checkBox_RetainRoomContours.IsChecked = s.RetainRoomContours;
            checkBox_AutoUpdateWindowsFloorName.IsChecked = s.AutoUpdateWindowsFloorName;
        }

        /// <summary>
        /// Writes the values back and saves the register settings; a box that is not a number
        /// keeps the stored value.
        /// </summary>
        public void Save()
        {
            var s = RegisterSettings.Instance;
            s.FloorHeightTolerance = UIHelper.Parse(textBox_FloorHeightTolerance.Text, s.FloorHeightTolerance);
            s.WindowDetectionTolerance = UIHelper.Parse(textBox_WindowDetectionTolerance.Text, s.WindowDetectionTolerance);
            // The prefix and, further down, the stair room types are stored exactly as typed, with
            // no parsing or check.
            s.FacadeNamePrefix = textBox_FacadeNamePrefix.Text;
            // IsChecked is a nullable bool, so comparing with true turns an unset (null) box into
            // false.
            s.FacadeAutoNaming = checkBox_FacadeAutoNaming.IsChecked == true;
            s.StairWorkingPlaneHeight = UIHelper.Parse(textBox_StairWph.Text, s.StairWorkingPlaneHeight);
            s.StairGridSpacing = UIHelper.Parse(textBox_StairGridSpacing.Text, s.StairGridSpacing);
            s.StairRoomTypes = textBox_StairRoomTypes.Text;
            s.AddLabels = checkBox_AddLabels.IsChecked == true;
            s.AutoUnRegisterRoomWindows = checkBox_AutoUnRegisterRoomWindows.IsChecked == true;
            s.RetainRoomContours = checkBox_RetainRoomContours.IsChecked == true;
            s.AutoUpdateWindowsFloorName = checkBox_AutoUpdateWindowsFloorName.IsChecked == true;
            // Runs only after all eleven assignments above, so it sees the full edited set.
            RegisterSettings.Update();
        }
    }
}

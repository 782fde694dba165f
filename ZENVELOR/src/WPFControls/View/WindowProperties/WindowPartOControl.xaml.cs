/*
 * Edits Part O pane data for one window at a time. Each inner face of the window's face is listed
 * as a numbered pane. For the selected pane it shows the opening type, glazed area and frame width
 * and height offsets. Saving writes the opening type to the face's GroupName and stores a tuple of
 * width, height, width offset and height offset in its Tag, then raises the view model's
 * UpdateWindowsRequested and a status message. activeWindow is the shared state: it is null when
 * nothing is loaded or when two windows are being compared, and both save buttons refuse to act
 * while it is null.
 */
using BridaNex;
using static BridaNex.Helper;
using ZENVELOR.CommonForms.View;
using ZENVELOR.CommonForms.ViewModel;
using ZENVELOR.UIBase;
using ZENVELORHelper;
using ZENVELORHelper.WPFCustomControls;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Window = DrasaVan.DataAccessLayer.Framework.Window;

namespace ZENVELOR.WPFControls.View.WindowProperties
{
    /// <summary>
    /// Interaction logic for WindowPartOControl.xaml
    /// </summary>
    public partial class WindowPartOControl : UserControl
    {
        ZENVELORBase uiBase;
        TextBll textBll;
        ModifyWindowVM modifyWindowVM;
        Window activeWindow;
        /// <summary>
        /// Layer name handed to the view model when pane texts are cleared.
        /// </summary>
        string paneTextLayer = "SELLARIO_WindowPaneInfo";

        IConnectionDal conn;
        public WindowPartOControl(ZENVELORBase _uiBase, ModifyWindowVM _modifyWindowVM)
        {
            InitializeComponent();

            uiBase = _uiBase;
            modifyWindowVM = _modifyWindowVM;
            textBll = new TextBll();
            conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;

            // Only the keys of PaneOpeningTypes are listed. Both save buttons require a selected
            // entry here, so a saved opening type is always one of these keys.
            comboBox_OpeningType.Items.Clear();

            foreach (var item in new PartOHelper().PaneOpeningTypes)
            {
                comboBox_OpeningType.Items.Add(item.Key);
            }
        }

        public void GetDetail(Window win)
        {
            win.FamilyWidePaneInfo = checkBox_FamilySpecific.IsChecked.Value;
        }

        /// <summary>
        /// Loads one window for pane editing, or clears the control when given null.
        /// </summary>
        public void SetDetail(Window currentWindow)
        {
            if (currentWindow == null)
            {
                activeWindow = null;
                textBox_FamilyName.Text = string.Empty;
                checkBox_FamilySpecific.IsChecked = false;
                ClearPaneInfo();
                return;
            }

            activeWindow = currentWindow;
            paneGroupBox.IsEnabled = true;
            textBox_FamilyName.Text = currentWindow.FamilyName;
            checkBox_FamilySpecific.IsChecked = currentWindow.FamilyWidePaneInfo;
            SaveToFamilyLabel.Content = "Applies to all instances of Family:";
            comboBox_WindowPanes.Items.Clear();
            var index = 0;
            // Labels panes from 1 in InnerFaces order, so a combo box index maps directly to an
            // InnerFaces index.
            foreach (var item in currentWindow.Face.InnerFaces)
            {
                comboBox_WindowPanes.Items.Add(string.Format("Pane {0}", ++index));
            }

            paneGroupBox.Header = string.Format("Panes ({0})", index);

            // Only the first pane's GroupName decides the state. If it is set, pane 1 is
            // auto-selected, which fills the fields through SelectionChanged; otherwise no pane is
            // selected and the header reports the info as not set.
            if (currentWindow.Face.InnerFaces[0].GroupName != "")
            {
                comboBox_WindowPanes.SelectedIndex = 0;
                paneInfoGroupBox.Header = "Pane Information";
            }
            else
            {
                paneInfoGroupBox.Header = "Pane Information (Not set)";

            }
        }

        /// <summary>
        /// Comparing two windows disables pane editing entirely. activeWindow is cleared so saves
        /// are refused, and the pane list is emptied.
        /// </summary>
        public void SetDetail(Window currentWindow, Window referenceWindow = null)
        {
            if (referenceWindow == null)
            {
                SetDetail(currentWindow);
                return;
            }

            activeWindow = null;
            paneGroupBox.IsEnabled = false;
            if (currentWindow.FamilyName != referenceWindow.FamilyName)
            {
                textBox_FamilyName.Text = "*VARIES*";
            }

            if (currentWindow.FamilyWidePaneInfo != referenceWindow.FamilyWidePaneInfo)
            {
                SaveToFamilyLabel.Content = "Applies to all instances of Family: *VARIES*";
            }

            comboBox_WindowPanes.Items.Clear();
            paneInfoGroupBox.Header = "Pane Information (*VARIES*)";
            paneGroupBox.Header = "Panes";
        }

        private void comboBox_WindowPanes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBox_WindowPanes.SelectedIndex < 0 || activeWindow == null)
            {
                ClearPaneInfo();
                return;
            }

            // The selected index is used directly as an InnerFaces index, which relies on the list
            // being filled in InnerFaces order.
            var face = activeWindow.Face.InnerFaces[comboBox_WindowPanes.SelectedIndex];
            double area = face.Area;
            // Offsets are chosen in order of precedence. 10 is the base, the Part O criterion's
            // default frame sizes override it, and offsets already saved in the pane's Tag
            // override both. For example, with criterion width 50 and a Tag of (1.2, 0.8, 30, 40),
            // the boxes show 30 and 40.
            double widthOffset = 10;
            double heightOffset = 10;

            if (ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.PartO,Regulations.PartO) is PartOCriterion criterion)
            {
                widthOffset = criterion.DefaultFrameWidth;
                heightOffset = criterion.DefaultFrameHeight;
            }

            if(face.Tag is Tuple<double,double,double,double> tag)
            {
                widthOffset = tag.Item3;
                heightOffset = tag.Item4;
            }

            comboBox_OpeningType.Text = face.GroupName;

            // Area is shown to three decimals; offsets are rounded to whole numbers.
            textBox_GlazedArea.Text = string.Format("{0:F3}", area);
            textBox_WidthOffset.Text = string.Format("{0:F0}", widthOffset);
            textBox_HeightOffset.Text = string.Format("{0:F0}", heightOffset);
        }

        private void ClearPaneInfo()
        {
            comboBox_OpeningType.Text = string.Empty;
            textBox_GlazedArea.Text = string.Empty;
            textBox_WidthOffset.Text = string.Empty;
            textBox_HeightOffset.Text = string.Empty;
        }
        private void SavePaneInfo(Window currentWindow)
        {
            try
            {
                var index = comboBox_WindowPanes.SelectedIndex;
                var face = currentWindow.Face.InnerFaces[index];
                // A throwaway Window wrapping just this face lets GetMinBoundingBox work on the
                // single pane; its Width is read afterwards.
                Window window = new Window() { Face = face };

                uiBase.WindowBll.GetMinBoundingBox(new List<Window>() { window });

                face.GroupName = comboBox_OpeningType.Text;
                // Offsets are parsed as integers with 10 as the fallback argument, then stored as
                // doubles in the Tag.
                var widthOffset = UIHelper.Parse<int>(textBox_WidthOffset.Text, 10);
                var heightOffset = UIHelper.Parse<int>(textBox_HeightOffset.Text, 10);

                var width = window.Width;
                // Height is derived from area over bounding width. For example, area 1.5 and width
                // 1.2 give 1.25.
                var height = face.Area / window.Width;
                face.Tag = Tuple.Create<double, double, double, double>(width, height, widthOffset, heightOffset);
                currentWindow.FamilyWidePaneInfo = checkBox_FamilySpecific.IsChecked.Value;

                modifyWindowVM.UpdateWindowsRequested?.Invoke(this, EventArgs.Empty);
                var statusMsg = string.Format("Pane {0} Info saved. ", index + 1);
                ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, statusMsg);
            }
            catch
            {
                SELLARIOMessageBox.Show("Save Pane Info", "Error occurred when saving pane info");
            }
        }

        /// <summary>
        /// Applies one opening type and one pair of offsets to every pane. Unlike SavePaneInfo,
        /// height here is the bounding box's own Height.
        /// </summary>
        private void SaveInfoToAllPanes(Window currentWindow)
        {
            try
            {
                var openingType = comboBox_OpeningType.Text;
                var widthOffset = UIHelper.Parse<int>(textBox_WidthOffset.Text, 10);
                var heightOffset = UIHelper.Parse<int>(textBox_HeightOffset.Text, 10);

                currentWindow.FamilyWidePaneInfo = checkBox_FamilySpecific.IsChecked.Value;

                foreach (var face in currentWindow.Face.InnerFaces)
                {
                    Window window = new Window() { Face = face };

                    uiBase.WindowBll.GetMinBoundingBox(new List<Window>() { window });
                    face.GroupName = openingType;
                    // Each pane is written inside the loop, so a failure partway leaves the
                    // earlier panes already updated.
                    face.Tag = Tuple.Create<double, double, double, double>(window.Width, window.Height, widthOffset, heightOffset);
                }

                modifyWindowVM.UpdateWindowsRequested?.Invoke(this, EventArgs.Empty);
                var statusMsg = string.Format("Info saved to all panes.");
                ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, statusMsg);
            }
            catch
            {
                SELLARIOMessageBox.Show("Save Pane Info", "Error occurred when saving pane info");
            }
        }

        private void button_Identify_Click(object sender, RoutedEventArgs e)
        {
            modifyWindowVM.IdentifyPaneRequested?.Invoke(this, EventArgs.Empty);
        }

        private void Button_ClearPaneTexts_Click(object sender, RoutedEventArgs e)
        {
            // Failures are only logged, with no message to the user.
            try
            {
                modifyWindowVM.ClearPaneTexts(paneTextLayer);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Error occurred when deleting result texts", LogCategory.Error);
            }
        }

        private void button_SavePaneInfo_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in this order: window, then pane, then opening type. Only the first
            // failing check is reported.
            if (activeWindow == null)
            {
                SELLARIOMessageBox.Show("Save Pane Info", "Please select one Window from the list");
                return;
            }

            if (comboBox_WindowPanes.SelectedIndex < 0)
            {
                SELLARIOMessageBox.Show("Save Pane Info", "Please select one Pane from the list");
                return;
            }

            if (comboBox_OpeningType.SelectedIndex < 0)
            {
                SELLARIOMessageBox.Show("Save Pane Info", "Please select Opening Type from the list");
                return;
            }

            SavePaneInfo(activeWindow);
        }

        private void Button_NextPane_Click(object sender, RoutedEventArgs e)
        {
            var currentIndex = comboBox_WindowPanes.SelectedIndex;

            // Wraps around: from the last pane or from no selection it moves to pane 1. For
            // example, with 3 panes, index 2 becomes -1 and then 0.
            if (currentIndex < 0 || currentIndex >= comboBox_WindowPanes.Items.Count - 1)
            {
                currentIndex = -1;
            }

            comboBox_WindowPanes.SelectedIndex = currentIndex + 1;
        }

        private void button_SaveInfoToAllPanes_Click(object sender, RoutedEventArgs e)
        {
            if (activeWindow == null)
            {
                SELLARIOMessageBox.Show("Save Info To All Panes", "Please select one Window from the list");
                return;
            }

            // No pane check is needed here, since every pane is written.
            if (comboBox_OpeningType.SelectedIndex < 0)
            {
                SELLARIOMessageBox.Show("Save Info To All Panes", "Please select Opening Type from the list");
                return;
            }

            SaveInfoToAllPanes(activeWindow);
        }
    }
}

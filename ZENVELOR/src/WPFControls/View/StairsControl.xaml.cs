/*
 * Edits stair settings held in RegisterSettings.Instance: Populate copies the working plane height
 * and grid spacing into text boxes, and Save parses them back. The room-type button turns the
 * comma-separated StairRoomTypes string into a name-to-index map and shows it in a parameter
 * editing dialog. It then writes the returned keys back as a comma-separated string. Only that
 * button path calls RegisterSettings.Update, while Save only assigns the values.
 */
using BridaNex;
using static BridaNex.Helper;
using ZENVELOR.CommonForms;
using ZENVELOR.UIBase;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using ZENVELORHelper.WPFCustomControls;
using ZENVELORHelper;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WF = System.Windows.Forms;

namespace ZENVELOR.WPFControls.View
{
    /// <summary>
    /// Interaction logic for StairsControl.xaml.
    /// </summary>
    public partial class StairsControl : UserControl
    {
        private ZENVELORBase uiBase;

        /// <summary>
        /// The base object is kept only to be handed to the parameter dialog.
        /// </summary>
        public StairsControl(ZENVELORBase _uiBase)
        {
            uiBase = _uiBase;
            InitializeComponent();
        }

        public void Populate()
        {
            textBox_StairWph.Text = RegisterSettings.Instance.StairWorkingPlaneHeight.ToString();
            textBox_StairGridSpacing.Text = RegisterSettings.Instance.StairGridSpacing.ToString();
        }

        public void Save()
        {
            RegisterSettings.Instance.StairWorkingPlaneHeight = UIHelper.Parse(textBox_StairWph.Text, 0.0);
            RegisterSettings.Instance.StairGridSpacing = UIHelper.Parse(textBox_StairGridSpacing.Text, 0.05);
        }

        private void button_EditStairRoomTypes_Click(object sender, RoutedEventArgs e)
        {
            Dictionary<string, double> stairRoomTypeMappingParameter = new Dictionary<string, double>();
            try
            {

                if (!string.IsNullOrEmpty(RegisterSettings.Instance.StairRoomTypes))
                {
                    // For "A,B" the map becomes A→0 and B→1, where the value is just the position;
                    // a repeated name makes Add throw, the outer catch logs it and the dialog is
                    // not shown.
                    string[] seprateRoomTypes = RegisterSettings.Instance.StairRoomTypes.Split(',');

                    for (int i = 0; i < seprateRoomTypes.Length; i++)
                    {
                        stairRoomTypeMappingParameter.Add(seprateRoomTypes[i], i);
                    }
                }

                var frm = new EditParametersFrm(ParameterMapName.StairRoomTypeMapping, stairRoomTypeMappingParameter, "Stair Room Type", "", uiBase, false);
                try
                {
                    WF.DialogResult result = WF.DialogResult.Retry;
                    // The dialog is shown again for as long as it returns Retry, and any other
                    // result ends the loop.
                    while (result == WF.DialogResult.Retry)
                    {
                        result = frm.ShowDialog();
                    }
                    // Only OK takes the edited map; Cancel or any other result returns here and
                    // leaves StairRoomTypes unchanged.
                    var stairRoomTypeMapping = result == WF.DialogResult.OK ? frm.GetParametersMap() : null;

                    if (stairRoomTypeMapping == null)
                    { return; }

                    // Only the keys are kept, in the dictionary's enumeration order, and the
                    // numeric values are dropped.
                    string stairRooms = string.Join(",", stairRoomTypeMapping.Keys);

                    RegisterSettings.Instance.StairRoomTypes = stairRooms;
                    RegisterSettings.Update();
                }
                finally
                {
                    frm.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Error occurred when editing stair room types", LogCategory.Error);
            }
        }
    }
}

/*
 * Edits a window's glazing multiplier, secondary-glazing flag and diffuse glazing transmittance,
 * and shows its maintenance factor and a derived normal transmittance. The transmittance picker is
 * a SelectKVPsControl built in the Initialized handler from a name-to-value dictionary, and the
 * constructor's SetDetail call uses that picker. When a second window is compared, fields that
 * differ show "*VARIES*". GetDetail then skips or keeps those fields instead of writing a marker
 * back: the checkbox label doubles as a flag, and a negative picker value means no single
 * transmittance.
 */
using static BridaNex.Helper;
using ZENVELOR.UIBase;
using ZENVELORHelper;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Window = DrasaVan.DataAccessLayer.Framework.Window;

namespace ZENVELOR.WPFControls.View.WindowProperties
{
    /// <summary>
    /// Interaction logic for WindowGlazingControl.xaml
    /// </summary>
    public partial class WindowGlazingControl : UserControl
    {
        private ZENVELORBase uiBase;
        private SelectKVPsControl glazingTransmittanceControl;
        private Dictionary<string, double> glazingTransmittancesByName;

        public WindowGlazingControl(Window win, Dictionary<string, double> glazingTransmittancesByName, ZENVELORBase uiBase)
        {
            // These fields are set before InitializeComponent because the Initialized handler that
            // builds the picker reads both of them.
            this.uiBase = uiBase;
            this.glazingTransmittancesByName = glazingTransmittancesByName;
            InitializeComponent();
            SetDetail(win);
        }

        private void UserControl_Initialized(object sender, EventArgs e)
        {
            // The picker is created here rather than in the constructor, so it already exists when
            // the constructor's SetDetail calls SetCurrentItem on it.
            glazingTransmittanceControl = new SelectKVPsControl(ParameterMapName.GlassTransmittance, glazingTransmittancesByName, "Diffuse Transmittance", "Name", "Diffuse Transmittance", uiBase); 
            glazingTransmittanceControl.SetDisplayLabelWidth(145);
            grid_GlazingTransmittanceRow.Children.Add(glazingTransmittanceControl);
            glazingTransmittanceControl.SubscribeToCurrentItemChanged(RefreshNormalTransmittance);
        }

        /// <summary>
        /// Derives the normal transmittance label from the picked diffuse value divided by 0.91.
        /// For example, 0.7 becomes 0.769 under the 0.### format. A negative value, such as the -1
        /// "*VARIES*" entry, leaves only the bare caption.
        /// </summary>
        private void RefreshNormalTransmittance(object sender, EventArgs args)
        {
            label_NormalTransmittance.Content = "Normal Transmittance:";
            if (glazingTransmittanceControl.CurrentValue < 0)
            {
                return;
            }

            label_NormalTransmittance.Content = string.Format("Normal Transmittance: {0:0.###}", glazingTransmittanceControl.CurrentValue / 0.91);
        }

        private void SetDetail(Window win)
        {
            textBox_GlazingMultiplier.Text = UIHelper.WrapNumberToText(win.GlazeMulitplier, 2);
            // Resets the caption to its plain form. Both the compare path and GetDetail test this
            // exact string to tell whether the flag varies.
            checkBox_SecondaryGlazing.Content = "Secondary Glazing";
            checkBox_SecondaryGlazing.IsChecked = win.IsSecondaryGlazing;

            glazingTransmittanceControl.SetCurrentItem(win.GlazingTransmitance, true, "Glazing");
            label_MaintenanceFactor.Content = "Maintenance Factor: " + UIHelper.WrapNumberToText(win.MaintenanceFactor, 3);

            // Called directly because setting the picker's item here does not by itself guarantee
            // the label is refreshed.
            RefreshNormalTransmittance(null, null);
        }

        public void UpdateEntries(Dictionary<string,double> glazingTransmittancesByName)
        {
            glazingTransmittanceControl.UpdateEntries(glazingTransmittancesByName);
        }

        public void AddEntry(string key, double value)
        {
            glazingTransmittanceControl.AppendEntry(key, value);
        }

        /// <summary>
        /// With no reference window the current window is loaded plainly. Otherwise each differing
        /// field is overwritten with a "*VARIES*" marker and equal fields keep what is already
        /// shown.
        /// </summary>
        public void SetDetail(Window currentWindow, Window referenceWindow = null)
        {
            if (referenceWindow == null)
            {
                SetDetail(currentWindow);
                return;
            }

            // The caption is checked first, so a difference already marked by an earlier
            // comparison stays marked even if this pair agrees.
            if ((string)checkBox_SecondaryGlazing.Content == "Secondary Glazing")
            {
                if (currentWindow.IsSecondaryGlazing != referenceWindow.IsSecondaryGlazing)
                {
                    checkBox_SecondaryGlazing.Content = "Secondary Glazing *VARIES*";
                }
            }

            if (!Entity.IsEqual(currentWindow.GlazeMulitplier, referenceWindow.GlazeMulitplier))
            {
                textBox_GlazingMultiplier.Text = "*VARIES*";
            }

            if (!Entity.IsEqual(currentWindow.GlazingTransmitance, referenceWindow.GlazingTransmitance))
            {
                // The -1 value lets GetDetail and RefreshNormalTransmittance recognise the marker
                // as "no single value".
                glazingTransmittanceControl.AppendEntry("*VARIES*", -1);
                glazingTransmittanceControl.SetCurrentItem("*VARIES*", false);
            }
        }

        public void GetDetail(Window win)
        {
            // Only a plain caption writes the flag. A "*VARIES*" caption leaves each window's own
            // setting untouched.
            if ((string)checkBox_SecondaryGlazing.Content == "Secondary Glazing")
            {
                win.IsSecondaryGlazing = (bool)checkBox_SecondaryGlazing.IsChecked;
            }

            // Passes the window's current multiplier as Parse's fallback argument, for text such
            // as "*VARIES*".
            win.GlazeMulitplier = UIHelper.Parse<double>(textBox_GlazingMultiplier.Text, win.GlazeMulitplier);
            // A negative picker value keeps the window's existing transmittance.
            win.GlazingTransmitance = glazingTransmittanceControl.CurrentValue < 0 ? win.GlazingTransmitance : glazingTransmittanceControl.CurrentValue;
        }

        /// <summary>
        /// Shows the given string as is, without the three-decimal formatting SetDetail applies.
        /// </summary>
        public void UpdatedMaintenanceFactor(object sender, string maintenanceFactor)
        {
            label_MaintenanceFactor.Content = "Maintenance Factor: " + maintenanceFactor;
        }
    }
}

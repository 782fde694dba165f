/*
 * A WinForms user control that edits gradient legend settings held in the LegendSettings.Instance
 * singleton. It covers five colour palette modes, each with source colours and a count of
 * interpolated colours, plus one LegendMinMaxCtrl per supported calculation type. The constructor
 * that takes a ZENVELORBase loads every value from settings into the controls. While the control
 * is open, choosing an entry in the list box swaps which min/max sub-control is visible and saves
 * the one being left. SaveSettings writes colours, the chosen mode, the list selection and all
 * min/max values back. The parameterless constructor only builds the layout and loads nothing.
 */
using BridaNex;
using static BridaNex.Helper;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZENVELORHelper;
using ZENVELOR.UIBase;
using DrasaVan.BusinessLayer.Settings;
using System.Linq;

namespace ZENVELOR.Controls.LegendsControls
{
    public partial class GradientCtrl : UserControl
    {
        /// <summary>
        /// Source of the button colour helpers, the supported legend calculation types and the
        /// facade flag; only the constructor that takes it assigns it.
        /// </summary>
        private ZENVELORBase uiBase;

        /// <summary>
        /// The five palette radio buttons. The list is built only after their Checked values have
        /// been set from settings, so those first assignments never reach the exclusivity handler.
        /// </summary>
        private List<RadioButton> gradientRadioButtons;
        /// <summary>
        /// One min/max editor per supported calculation type that LegendMinMaxCtrl.GetControl could
        /// create. Every editor is a child of panel_MinMax, and the keys also serve as the list box
        /// items and values.
        /// </summary>
        private Dictionary<CalculationType, LegendMinMaxCtrl> gradientCtrlsByCalcType;

        /// <summary>
        /// Calculation type that was last shown in the list box. It starts at the enum's default
        /// value, and the selection handler skips saving while it equals CalculationType.None.
        /// </summary>
        private CalculationType prevCal;

        /// <summary>
        /// InitializeComponent must run first because loading writes into the designer controls,
        /// and uiBase must be set before loading because loading calls into it.
        /// </summary>
        public GradientCtrl(ZENVELORBase _uiBase)
        {
            InitializeComponent();

            uiBase = _uiBase;

            PopulateDiaolgByUsersettings();
        }

        /// <summary>
        /// Builds the layout only; uiBase and both collections stay null because nothing is loaded
        /// from settings.
        /// </summary>
        public GradientCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Detaches the CheckedChanged handlers that the loading step attached, and returns early
        /// when HasNoElement reports that the list holds nothing.
        /// </summary>
        ~GradientCtrl()
        {
            if (gradientRadioButtons.HasNoElement())
            {
                return;
            }

            foreach (var rb in gradientRadioButtons)
            {
                rb.CheckedChanged -= radioButton_ColorOptions_CheckedChanged;
            }
        }

        /// <summary>
        /// Shared click handler for the two-colour, three-colour and custom buttons. The SELLARIO
        /// and Rainbow buttons are not wired to it, so their colours cannot be changed here. uiBase
        /// runs the colour dialog and returns the resulting colour, and the tooltip then shows it
        /// as "R, G, B", for example "255, 0, 0".
        /// </summary>
        private void SetButtonColor_Click(object sender, EventArgs e)
        {
            Button senderObj = sender as Button;

            if (senderObj == null)
            {
                return;
            }

            Color newButtonColor = uiBase.SetButtonColorFromDialog(senderObj);

            // Update tooltip
            toolTip1.SetToolTip(senderObj, string.Format("{0}, {1}, {2}", newButtonColor.R, newButtonColor.G, newButtonColor.B));
        }

        #region <Utitlity>
        /// <summary>
        /// Reloads an editor from settings, but only for Iforce, Moment and SparseIforce and only
        /// when an editor exists for that type. Every other type is ignored, and any exception is
        /// swallowed.
        /// </summary>
        public void ReloadMinMaxControl(CalculationType calcType)
        {
            try
            {
                var calcTypeLegend = LegendSettings.Instance.GetCalcTypeLegend(calcType);

                switch (calcType)
                {
                    case CalculationType.Iforce:
                    case CalculationType.Moment:
                    case CalculationType.SparseIforce:
                        {
                            if (gradientCtrlsByCalcType.ContainsKey(calcType))
                            {
                                var calcTypeCtrl = gradientCtrlsByCalcType[calcType];

                                // A clone is assigned, so edits made in the editor leave the
                                // stored legend values untouched until they are saved.
                                calcTypeCtrl.LegendValues = calcTypeLegend.LegendValues.Clone();
                                calcTypeCtrl.Populate();
                            }
                        }
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns a clone, so each editor works on its own copy of the stored min/max values.
        /// </summary>
        private LegendMinMaxValues GetMinMaxValuesFromSettings(CalculationType calcType)
        {
            var calcTypeLegend = LegendSettings.Instance.GetCalcTypeLegend(calcType);

            return calcTypeLegend.LegendValues.Clone();
        }
        #endregion

        #region <Load>
        private void PopulateDiaolgByUsersettings()
        {
            // Applies the stored ARGB value to a button and shows the colour's R, G, B components
            // as its tooltip.
            Action<Button, ColorInfo> setButtonColor = (button, colorInfo) =>
            {
                uiBase.SetButtonColor(button, colorInfo.ArgbColor);

                // Update tooltip
                toolTip1.SetToolTip(button, string.Format("{0}, {1}, {2}", colorInfo.Color.R, colorInfo.Color.G, colorInfo.Color.B));
            };

            #region <Gradient Colors>
            // Mode 0
            if (LegendSettings.Instance.GradientSourceColorsByColorMode.ContainsKey(BridaNex.Helper.GradientColorMode.TwoColors))
            {
                // Runs only when settings hold this mode. ColorInfos must have at least two
                // entries here; the later modes need three, seven, eleven and eleven.
                var mode0Settings = LegendSettings.Instance.GradientSourceColorsByColorMode[BridaNex.Helper.GradientColorMode.TwoColors];

                setButtonColor(button_minColor, mode0Settings.ColorInfos[0]);
                setButtonColor(button_maxColor, mode0Settings.ColorInfos[1]);

                // Setting Text fires the TextChanged handler wired in the designer, which
                // refreshes the total colour label beside the box.
                textBox_TwoColorInt.Text = mode0Settings.NoOfIntervalColors.ToString();
            }

            // Mode 1
            if (LegendSettings.Instance.GradientSourceColorsByColorMode.ContainsKey(BridaNex.Helper.GradientColorMode.ThreeColors))
            {
                var mode1Settings = LegendSettings.Instance.GradientSourceColorsByColorMode[BridaNex.Helper.GradientColorMode.ThreeColors];

                setButtonColor(button_min, mode1Settings.ColorInfos[0]);
                setButtonColor(button_mid, mode1Settings.ColorInfos[1]);
                setButtonColor(button_max, mode1Settings.ColorInfos[2]);

                textBox_ThreeColorInt.Text = mode1Settings.NoOfIntervalColors.ToString();
            }

            // Mode 2
            if (LegendSettings.Instance.GradientSourceColorsByColorMode.ContainsKey(BridaNex.Helper.GradientColorMode.RainbowColors))
            {
                var mode2Settings = LegendSettings.Instance.GradientSourceColorsByColorMode[BridaNex.Helper.GradientColorMode.RainbowColors];

                setButtonColor(button_RainbowColor1, mode2Settings.ColorInfos[0]);
                setButtonColor(button_RainbowColor2, mode2Settings.ColorInfos[1]);
                setButtonColor(button_RainbowColor3, mode2Settings.ColorInfos[2]);
                setButtonColor(button_RainbowColor4, mode2Settings.ColorInfos[3]);
                setButtonColor(button_RainbowColor5, mode2Settings.ColorInfos[4]);
                setButtonColor(button_RainbowColor6, mode2Settings.ColorInfos[5]);
                setButtonColor(button_RainbowColor7, mode2Settings.ColorInfos[6]);

                textBox_RainbowInt.Text = mode2Settings.NoOfIntervalColors.ToString();
            }

            // Mode 3
            if (LegendSettings.Instance.GradientSourceColorsByColorMode.ContainsKey(BridaNex.Helper.GradientColorMode.SELLARIOColors))
            {
                var mode3Settings = LegendSettings.Instance.GradientSourceColorsByColorMode[BridaNex.Helper.GradientColorMode.SELLARIOColors];

                setButtonColor(button_SELLARIOColor1, mode3Settings.ColorInfos[0]);
                setButtonColor(button_SELLARIOColor2, mode3Settings.ColorInfos[1]);
                setButtonColor(button_SELLARIOColor3, mode3Settings.ColorInfos[2]);
                setButtonColor(button_SELLARIOColor4, mode3Settings.ColorInfos[3]);
                setButtonColor(button_SELLARIOColor5, mode3Settings.ColorInfos[4]);
                setButtonColor(button_SELLARIOColor6, mode3Settings.ColorInfos[5]);
                setButtonColor(button_SELLARIOColor7, mode3Settings.ColorInfos[6]);
                setButtonColor(button_SELLARIOColor8, mode3Settings.ColorInfos[7]);
                setButtonColor(button_SELLARIOColor9, mode3Settings.ColorInfos[8]);
                setButtonColor(button_SELLARIOColor10, mode3Settings.ColorInfos[9]);
                setButtonColor(button_SELLARIOColor11, mode3Settings.ColorInfos[10]);

                textBox_SELLARIOInt.Text = mode3Settings.NoOfIntervalColors.ToString();
            }

            // Mode 4
            if (LegendSettings.Instance.GradientSourceColorsByColorMode.ContainsKey(BridaNex.Helper.GradientColorMode.CustomColors))
            {
                var mode4Settings = LegendSettings.Instance.GradientSourceColorsByColorMode[BridaNex.Helper.GradientColorMode.CustomColors];

                setButtonColor(button_CustomColor1, mode4Settings.ColorInfos[0]);
                setButtonColor(button_CustomColor2, mode4Settings.ColorInfos[1]);
                setButtonColor(button_CustomColor3, mode4Settings.ColorInfos[2]);
                setButtonColor(button_CustomColor4, mode4Settings.ColorInfos[3]);
                setButtonColor(button_CustomColor5, mode4Settings.ColorInfos[4]);
                setButtonColor(button_CustomColor6, mode4Settings.ColorInfos[5]);
                setButtonColor(button_CustomColor7, mode4Settings.ColorInfos[6]);
                setButtonColor(button_CustomColor8, mode4Settings.ColorInfos[7]);
                setButtonColor(button_CustomColor9, mode4Settings.ColorInfos[8]);
                setButtonColor(button_CustomColor10, mode4Settings.ColorInfos[9]);
                setButtonColor(button_CustomColor11, mode4Settings.ColorInfos[10]);

                textBox_CustomInt.Text = mode4Settings.NoOfIntervalColors.ToString();
            }

            // Each assignment compares against a single stored mode, so at most one button ends up
            // checked. If the stored mode matches none of the five, all stay unchecked.
            var selectedColorsOption = LegendSettings.Instance.GradientColorMode;

            radioButton_TwoColors.Checked = selectedColorsOption == GradientColorMode.TwoColors;
            radioButton_ThreeColors.Checked = selectedColorsOption == GradientColorMode.ThreeColors;
            radioButton_RainbowColors.Checked = selectedColorsOption == GradientColorMode.RainbowColors;
            radioButton_SELLARIOColors.Checked = selectedColorsOption == GradientColorMode.SELLARIOColors;
            radioButton_CustomColors.Checked = selectedColorsOption == GradientColorMode.CustomColors;

            // Attach the event
            gradientRadioButtons = new List<RadioButton>() { radioButton_TwoColors, radioButton_ThreeColors, radioButton_CustomColors, radioButton_RainbowColors, radioButton_SELLARIOColors };
            foreach (var rb in gradientRadioButtons)
            {
                // Attached only now, so the Checked assignments above do not trigger the
                // exclusivity handler.
                rb.CheckedChanged += new EventHandler(radioButton_ColorOptions_CheckedChanged);
            }
            #endregion

            #region <Min Max>
            gradientCtrlsByCalcType = new Dictionary<CalculationType, LegendMinMaxCtrl>();

            foreach (var calcType in uiBase.EntityBll.SupportedLegendCalcTypes)
            {
                // A null result is logged and skipped, so that calculation type gets no editor and
                // no list box entry.
                LegendMinMaxCtrl control = LegendMinMaxCtrl.GetControl(calcType, LegendMode.Gradient, false);

                if (control == null)
                {
                    Logger.Log("Cannot initialise Gradient Legend control for " + calcType.ToString());

                    continue;
                }

                control.LegendValues = GetMinMaxValuesFromSettings(calcType);

                // Check facade calculation
                if (calcType == CalculationType.Iforce && uiBase.FacadeVertexCalculation)
                {
                    // For Iforce under facade vertex calculation, the visibility of the editor's
                    // min/max boxes is changed with the arguments true and false.
                    control.SetMinMaxBoxsVisibility(true, false);
                }

                gradientCtrlsByCalcType.Add(calcType, control);

                // Every editor is added to the same panel; the list box selection handler hides
                // all of them except the selected one.
                panel_MinMax.Controls.Add(control);
            }

            // Populate list box
            UIHelper.AddBindingSourceToListControl(listBox1, new BindingSource(gradientCtrlsByCalcType, null), "Key", "Key");
            // Clamps the stored index to the last item; for example, a stored 5 with three items
            // becomes 2. With no items the result is -1, so nothing is selected. Setting the index
            // raises listBox1_SelectedIndexChanged, which shows and populates the chosen editor.
            listBox1.SelectedIndex = Math.Min(LegendSettings.Instance.GradientCalcTypeSelectedIndex, listBox1.Items.Count - 1);
            #endregion
        }
        #endregion

        #region <Save>
        /// <summary>
        /// Copies the editor's gradient mode and ranges into the settings entry for that type.
        /// Types without an editor are skipped.
        /// </summary>
        private void SaveMinMaxValuesToSettings(CalculationType calcType)
        {
            if (!gradientCtrlsByCalcType.ContainsKey(calcType))
            {
                return;
            }

            var ctrl = gradientCtrlsByCalcType[calcType];
            var minMax = ctrl.LegendValues;

            var calcTypeLegend = LegendSettings.Instance.GetCalcTypeLegend(calcType);

            // Update local setting                
            calcTypeLegend.LegendValues.ModeGradient = minMax.ModeGradient;
            calcTypeLegend.LegendValues.MinMaxRanges = minMax.MinMaxRanges;
        }

        /// <summary>
        /// Overwrites all five palette entries in settings. It then stores the selected mode and
        /// list index, saves the visible editor, and copies every editor's min/max values.
        /// </summary>
        public void SaveSettings()
        {
            #region <Save Gradient Color Mode>
            // Mode 0
            var mode0Values = new List<int>()
            {
                uiBase.GetButtonColor(button_minColor),
                uiBase.GetButtonColor(button_maxColor)
            };
            // When the text does not parse, UIHelper.Parse falls back to the given value: 19 here,
            // then 9, 3, 1 and 1 for the later modes.
            var mode0Settings = new GradientColorsSource(GradientColorMode.TwoColors, UIHelper.Parse<int>(textBox_TwoColorInt.Text, 19), mode0Values);
            LegendSettings.Instance.GradientSourceColorsByColorMode[GradientColorMode.TwoColors] = mode0Settings;

            // Mode 1
            var mode1Values = new List<int>()
            {
                uiBase.GetButtonColor(button_min),
                uiBase.GetButtonColor(button_mid),
                uiBase.GetButtonColor(button_max)
            };
            var mode1Settings = new GradientColorsSource(GradientColorMode.ThreeColors, UIHelper.Parse<int>(textBox_ThreeColorInt.Text, 9), mode1Values);
            LegendSettings.Instance.GradientSourceColorsByColorMode[GradientColorMode.ThreeColors] = mode1Settings;

            // Mode 2
            var mode2Settings = new GradientColorsSource(GradientColorMode.RainbowColors, UIHelper.Parse<int>(textBox_RainbowInt.Text, 3), LegendSettings.defaultRainbowColors.ToList());
            // The Rainbow and SELLARIO entries take their colours from the LegendSettings defaults
            // rather than from the buttons, because those buttons cannot be edited.
            LegendSettings.Instance.GradientSourceColorsByColorMode[GradientColorMode.RainbowColors] = mode2Settings;

            // Mode 3
            var mode3Settings = new GradientColorsSource(GradientColorMode.SELLARIOColors, UIHelper.Parse<int>(textBox_SELLARIOInt.Text, 1), LegendSettings.defaultMbsColors.ToList());
            LegendSettings.Instance.GradientSourceColorsByColorMode[GradientColorMode.SELLARIOColors] = mode3Settings;

            // Mode 4
            var mode4Values = new List<int>()
            {
                uiBase.GetButtonColor(button_CustomColor1),
                uiBase.GetButtonColor(button_CustomColor2),
                uiBase.GetButtonColor(button_CustomColor3),
                uiBase.GetButtonColor(button_CustomColor4),
                uiBase.GetButtonColor(button_CustomColor5),
                uiBase.GetButtonColor(button_CustomColor6),
                uiBase.GetButtonColor(button_CustomColor7),
                uiBase.GetButtonColor(button_CustomColor8),
                uiBase.GetButtonColor(button_CustomColor9),
                uiBase.GetButtonColor(button_CustomColor10),
                uiBase.GetButtonColor(button_CustomColor11)
            };
            var mode4Settings = new GradientColorsSource(GradientColorMode.CustomColors, UIHelper.Parse<int>(textBox_CustomInt.Text, 1), mode4Values);
            LegendSettings.Instance.GradientSourceColorsByColorMode[GradientColorMode.CustomColors] = mode4Settings;

            // Selected Mode
            var selectedGradMode = LegendSettings.Instance.GradientColorMode;

            // If no radio button is checked, the previously stored mode is kept.
            if (radioButton_TwoColors.Checked)
            {
                selectedGradMode = GradientColorMode.TwoColors;
            }
            else if (radioButton_ThreeColors.Checked)
            {
                selectedGradMode = GradientColorMode.ThreeColors;
            }
            else if (radioButton_RainbowColors.Checked)
            {
                selectedGradMode = GradientColorMode.RainbowColors;
            }
            else if (radioButton_SELLARIOColors.Checked)
            {
                selectedGradMode = GradientColorMode.SELLARIOColors;
            }
            else if (radioButton_CustomColors.Checked)
            {
                selectedGradMode = GradientColorMode.CustomColors;
            }

            LegendSettings.Instance.GradientColorMode = selectedGradMode;

            // Stored even when it is -1; loading later clamps it with Math.Min.
            LegendSettings.Instance.GradientCalcTypeSelectedIndex = listBox1.SelectedIndex;

            if (listBox1.SelectedValue != null)
            {
                var calcType = (CalculationType)listBox1.SelectedValue;

                // The selection handler saves an editor only when the user moves away from it, so
                // the editor still on screen is saved explicitly here.
                gradientCtrlsByCalcType[calcType].Save();
            }
            #endregion

            // Min Max
            foreach (var calcType in uiBase.EntityBll.SupportedLegendCalcTypes)
            {
                // Runs after the visible editor's Save, so whatever Save leaves in that editor's
                // LegendValues is what gets copied to settings.
                SaveMinMaxValuesToSettings(calcType);
            }
        }
        #endregion

        #region <Events>
        /// <summary>
        /// Also used to load the new value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips the calls made while the binding is set up or the selection is cleared, when
            // there is no valid value to cast.
            if (listBox1.SelectedValue == null || listBox1.SelectedIndex < 0)
            {
                return;
            }

            var calcType = (CalculationType)listBox1.SelectedValue;

            // Hides every editor and then shows only the selected one, because all of them share
            // panel_MinMax.
            foreach (var control in gradientCtrlsByCalcType)
            {
                control.Value.Visible = false;
            }

            gradientCtrlsByCalcType[calcType].Visible = true;

            // Saves the editor being left, but not on the first selection and not when the same
            // type is selected again.
            if (prevCal != CalculationType.None && prevCal != calcType)
            {
                gradientCtrlsByCalcType[prevCal].Save();
            }

            prevCal = calcType;

            // Refreshes the newly shown editor from its LegendValues.
            gradientCtrlsByCalcType[calcType].Populate();
        }

        #region <Gradient Color Settings>
        /// <summary>
        /// Total colours = 2 + (2 - 1) × interpolated count; for example, 19 gives 2 + 19 = 21. A
        /// negative count leaves the label blank, and text that does not parse counts as 0, which
        /// shows "2 Colors".
        /// </summary>
        private void textBox_TwoColorInt_TextChanged(object sender, EventArgs e)
        {
            int colorInTwoColored = 2;

            label_TwoColorInt.Text = "";

            var twoIntsClrs = UIHelper.Parse<int>(textBox_TwoColorInt.Text, defaultValue: 0);

            if (twoIntsClrs >= 0)
            {
                label_TwoColorInt.Text = String.Format("{0} Colors", colorInTwoColored + ((colorInTwoColored - 1) * twoIntsClrs));
            }
        }

        /// <summary>
        /// Same formula with 3 source colours; for example, 9 gives 3 + 2 × 9 = 21.
        /// </summary>
        private void textBox_ThreeColorInt_TextChanged(object sender, EventArgs e)
        {
            var colorInThreeColored = 3;

            label_ThreeColorInt.Text = "";

            var threeIntsClrs = UIHelper.Parse<int>(textBox_ThreeColorInt.Text, defaultValue: 0);

            if (threeIntsClrs >= 0)
            {
                label_ThreeColorInt.Text = String.Format("{0} Colors", colorInThreeColored + ((colorInThreeColored - 1) * threeIntsClrs));
            }
        }

        /// <summary>
        /// Same formula with the 7 rainbow buttons; for example, 3 gives 7 + 6 × 3 = 25.
        /// </summary>
        private void textBox_RainbowInt_TextChanged(object sender, EventArgs e)
        {
            var colorcount = 7;

            label_RainbowColorInt.Text = "";

            var rainbowIntInt = UIHelper.Parse<int>(textBox_RainbowInt.Text, defaultValue: 0);

            if (rainbowIntInt >= 0)
            {
                label_RainbowColorInt.Text = String.Format("{0} Colors", colorcount + ((colorcount - 1) * rainbowIntInt));
            }
        }

        /// <summary>
        /// Same formula with the 11 SELLARIO buttons; for example, 1 gives 11 + 10 × 1 = 21.
        /// </summary>
        private void textBox_SELLARIOInt_TextChanged(object sender, EventArgs e)
        {
            var colorcount = 11;

            label_SELLARIOColorInt.Text = "";

            var sellarioIntVal = UIHelper.Parse<int>(textBox_SELLARIOInt.Text, defaultValue: 0);

            if (sellarioIntVal >= 0)
            {
                label_SELLARIOColorInt.Text = String.Format("{0} Colors", colorcount + ((colorcount - 1) * sellarioIntVal));
            }
        }

        /// <summary>
        /// Same formula with the 11 custom buttons; for example, 2 gives 11 + 10 × 2 = 31.
        /// </summary>
        private void textBox_CustomInt_TextChanged(object sender, EventArgs e)
        {
            var colorCount = 11;

            label_CustomColorInt.Text = "";

            var customIntVal = UIHelper.Parse<int>(textBox_CustomInt.Text, defaultValue: 0);

            if (customIntVal >= 0)
            {
                label_CustomColorInt.Text = String.Format("{0} Colors", colorCount + ((colorCount - 1) * customIntVal));
            }
        }

        /// <summary>
        /// Each radio button sits in its own group box, so WinForms does not uncheck the others
        /// automatically; this handler does it instead. Each uncheck raises this handler again for
        /// that button, and it returns at once because that button is no longer checked.
        /// </summary>
        private void radioButton_ColorOptions_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = (RadioButton)sender;

            if (!rb.Checked)
            {
                return;
            }

            foreach (var sameRb in gradientRadioButtons)
            {
                if (sameRb != rb)
                {
                    sameRb.Checked = false;
                }
            }
        }
        #endregion
        #endregion
    }
}

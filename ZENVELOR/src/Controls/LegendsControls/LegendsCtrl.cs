/*
 * Edits the legend settings: the legend mode (band, gradient or pass-fail), the result image
 * transparency, the ratio display option and the legend key text colour. The constructor calls
 * LegendSettings.Load and builds three child editors, one per mode, and Load places all three in
 * panel_legendColors. Populate copies LegendSettings.Instance into the controls. Save copies the
 * controls back, has each child editor save its own values, then calls LegendSettings.Update. The
 * radio buttons only switch which child editor is shown until Save runs.
 */
using BridaNex;
using ZENVELOR.UIBase;
using DrasaVan.BusinessLayer.Settings;
using System;
using System.Windows.Forms;

namespace ZENVELOR.Controls.LegendsControls
{
    public partial class LegendsCtrl : UserSettingsBaseControl
    {
        /// <summary>
        /// Child editors, one per legend mode, each shown only while its matching radio button is
        /// checked.
        /// </summary>
        private BandCtrl bandCtrl;
        private GradientCtrl gradientCtrl;
        private PassFailCtrl passFailCtrl;

        /// <summary>
        /// Passed to each child editor and used to read and write the colour held on the legend
        /// text colour button.
        /// </summary>
        protected ZENVELORBase uiBase;

        public LegendsCtrl(ZENVELORBase _uiBase) : base()
        {
            InitializeComponent();
            uiBase = _uiBase;

            LegendSettings.Load();

            gradientCtrl = new GradientCtrl(uiBase);
            bandCtrl = new BandCtrl(uiBase);
            passFailCtrl = new PassFailCtrl(uiBase);
            // All three children fill the same panel, so the one left visible takes the whole
            // area.
            gradientCtrl.Dock = DockStyle.Fill;
            bandCtrl.Dock = DockStyle.Fill;
            passFailCtrl.Dock = DockStyle.Fill;

            // Saves the parent form's dialog location when this control's window handle goes away.
            this.HandleDestroyed += LegendsCtrl_HandleDestroyed;
        }

        private void LegendsCtrl_HandleDestroyed(object sender, EventArgs e)
        {
            FormHelper.SaveDialogueLocation(this.ParentForm, Helper.FormType.LegendsCtrl);
        }

        private void btn_Apply_Click(object sender, EventArgs e)
        {
            Save();
        }

        /// <summary>
        /// Lets the host hide the Apply button; the public Save override still works without it.
        /// </summary>
        public override void SetApplyButtonVisibility(bool vis)
        {
            btn_Apply.Visible = vis;
        }

        private void LegendsCtrl_Load(object sender, EventArgs e)
        {
            AddToVisibleControls();


            //IF YOU ADD A CONTROL HERE THAT REFERS TO A CHECKBOX OR TEXTBOX,
            //MAKE SURE TO ADD THE LABEL ALSO IF USING SetControlVisibility FUNCTION

            //You can add another control that visibility should be controlled here


            SetControlVisibility(label_Transparency);
            SetControlVisibility(numericUpDownTransparency);
            SetControlVisibility(checkBox_ApplyTransparency);

            toolTip1.SetToolTip(this.label_Transparency, "Applies to the result image transparency");
            toolTip1.SetToolTip(this.numericUpDownTransparency, "Applies to the result image transparency");
            toolTip1.SetToolTip(this.checkBox_ApplyTransparency, "Applies to the result image transparency");

            // When the base class lists the numeric box as visible, the checkbox gives way to the
            // numeric box and its label.
            if (VisibleControls.Contains(numericUpDownTransparency))
            {
                checkBox_ApplyTransparency.Visible = false; //Remove apply checkbox and show transparency numeric
                numericUpDownTransparency.Visible = label_Transparency.Visible = true;
            }

            // The children are added here rather than in the constructor; AutoScroll lets a child
            // taller than the panel scroll.
            panel_legendColors.Controls.Add(gradientCtrl);
            panel_legendColors.Controls.Add(bandCtrl);
            panel_legendColors.Controls.Add(passFailCtrl);
            panel_legendColors.AutoScroll = true;
        }

        public override void Populate()
        {
            var ls = LegendSettings.Instance;

            // Each comparison is assigned to Visible and then to Checked. For a stored Gradient
            // mode this gives Band false, Gradient true and PassFail false. Setting Checked raises
            // radioButtonLegendMode_CheckedChanged, which reloads the shown editor.
            radioButton_Band.Checked = bandCtrl.Visible = ls.LegendMode == Helper.LegendMode.Band;
            radioButton_Gradient.Checked = gradientCtrl.Visible = ls.LegendMode == Helper.LegendMode.Gradient;
            radioButton_PassFail.Checked = passFailCtrl.Visible = ls.LegendMode == Helper.LegendMode.PassFail;

            // The stored transparency is an alpha value, 0 to 255, the designer's range.
            numericUpDownTransparency.Value = ls.ResultImageTransparency;
            checkBox_ApplyTransparency.Checked = ls.ApplyResultImageTransparency;
            checkBox_ApplyRatioVals.Checked = ls.ShowRatioWithSteps;

            // The chosen colour lives on the button itself; Save reads it back with
            // GetButtonColor.
            uiBase.SetButtonColor(button_LegendTextColour, ls.LegendKeyTextColor);
        }

        public override bool Save()
        {
            // If no radio button is checked, LegendMode keeps its previous value.
            if (radioButton_Band.Checked)
                LegendSettings.Instance.LegendMode = Helper.LegendMode.Band;
            else if (radioButton_Gradient.Checked)
                LegendSettings.Instance.LegendMode = Helper.LegendMode.Gradient;
            else if (radioButton_PassFail.Checked)
                LegendSettings.Instance.LegendMode = Helper.LegendMode.PassFail;

            LegendSettings.Instance.ShowRatioWithSteps = checkBox_ApplyRatioVals.Checked;
            LegendSettings.Instance.LegendKeyTextColor = uiBase.GetButtonColor(button_LegendTextColour);
            LegendSettings.Instance.ResultImageTransparency = (int)numericUpDownTransparency.Value;
            LegendSettings.Instance.ApplyResultImageTransparency = checkBox_ApplyTransparency.Checked;

            // These three calculation types are the ones whose min/max controls are reloaded, here
            // and in the radio handler.
            var types = new System.Collections.Generic.List<Helper.CalculationType>() {
                                    Helper.CalculationType.ACOUSTICAL_ABSORPTION,
                                    Helper.CalculationType.VSC_LEVEL,
                                    Helper.CalculationType.VSC8,
            };

            // Saving in Band mode reloads the gradient editor's min/max controls for the three
            // types before gradientCtrl.SaveSettings runs.
            if (LegendSettings.Instance.LegendMode == Helper.LegendMode.Band)
            {
                foreach (var type in types)
                {
                    gradientCtrl.ReloadMinMaxControl(type);
                }
            }
            // Runs in every mode, as do the pass-fail and band saves below.
            gradientCtrl.SaveSettings();


            // Saving in Gradient mode reloads the band editor's controls in the same way; in
            // PassFail mode neither editor is reloaded.
            if (LegendSettings.Instance.LegendMode == Helper.LegendMode.Gradient)
            {
                foreach (var type in types)
                {
                    bandCtrl.ReloadMinMaxControl(type);
                }
            }
            passFailCtrl.SaveLegendPassFailColors();
            bandCtrl.SaveBandLegendValues();

            // Runs only after every field and child editor has written to LegendSettings.Instance;
            // Save then always reports success.
            LegendSettings.Update();

            return true;
        }

        private void SetColourButton_Click(object sender, EventArgs e)
        {
            // Only button_LegendTextColour is wired to this handler, and any other sender is
            // ignored.
            var button = sender as Button;
            if (button == null)
                return;

            uiBase.SetButtonColorFromDialog(button);
        }

        private void radioButtonLegendMode_CheckedChanged(object sender, EventArgs e)
        {
            // Wired to all three radio buttons, so it runs on every Checked change, including
            // those set by Populate.
            bandCtrl.Visible = radioButton_Band.Checked;
            gradientCtrl.Visible = radioButton_Gradient.Checked;
            passFailCtrl.Visible = radioButton_PassFail.Checked;

            // Only Band and Gradient reload min/max controls; choosing PassFail just shows its
            // editor.
            if (radioButton_Band.Checked)
            {
                bandCtrl.ReloadMinMaxControl(Helper.CalculationType.ACOUSTICAL_ABSORPTION);
                bandCtrl.ReloadMinMaxControl(Helper.CalculationType.VSC_LEVEL);
                bandCtrl.ReloadMinMaxControl(Helper.CalculationType.VSC8);
            }
            else if(radioButton_Gradient.Checked)
            {
                gradientCtrl.ReloadMinMaxControl(Helper.CalculationType.ACOUSTICAL_ABSORPTION);
                gradientCtrl.ReloadMinMaxControl(Helper.CalculationType.VSC_LEVEL);
                gradientCtrl.ReloadMinMaxControl(Helper.CalculationType.VSC8);
            }
        }

        private void button_Help_Click(object sender, EventArgs e)
        {
            // Opens the knowledge base at the Legend section.
            Helper.OpenKnowledgeBase(Helper.HelpSections.Legend);
        }
    }
}

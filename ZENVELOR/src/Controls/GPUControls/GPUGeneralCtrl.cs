/*
 * Edits general GPU render settings: the rendering group, the shading mode, a bounce count, the
 * snapshot image format and open flag, and fixed colours for three groups. LoadUI copies an
 * ImageDetails object into the controls while isLoadingUI is set, so the event handlers stay
 * quiet, and SaveUI copies the control state back. The shading and slider handlers only record
 * edits in shade_mode, pathLen and two dirty flags. ApplyNewUpdates later pushes those values
 * through gpuApp and clears the flags. A group change or a toggle of the override checkbox instead
 * notifies listeners at once with a GROUP_CHANGED job.
 */
#region Referenced assemblies directives
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZENVELOR.UIBase;
using BridaNex;
#endregion

namespace ZENVELOR.Controls.GPUControls
{
    public class GPUGeneralCtrl : GPUMainPanelCtrl
    {
        public string ImageFormat
        {
            get
            {
                // Falls back to "png" while no format is chosen, matching the LoadUI default.
                if (string.IsNullOrWhiteSpace(comboBox_ImageFormat.Text))
                    return "png";
                return comboBox_ImageFormat.Text;
            }
        }

        /// <summary>
        /// Read live from chk_openImg on each access. The designer starts it checked, and neither
        /// LoadUI nor SaveUI touches it, so it is not stored in ImageDetails.
        /// </summary>
        public bool OpenSnapShotImage
        {
            get
            {
                return chk_openImg.Checked;
            }
        }

        /// <summary>
        /// This is the same checkbox that LoadUI and SaveUI map to
        /// settings.UseFixedColorForProposed.
        /// </summary>
        public bool UseFixedColorsForGroups
        {
            get
            {
                return this.bigCheckBox_OverrideGroupColors.Checked;
            }
        }

        /// <summary>
        /// Built fresh on every read from the current button colours, keyed by the three groups, as
        /// ARGB ints.
        /// </summary>
        public Dictionary<Helper.GROUPS, int> OverrideColorsByGroups
        {
            get
            {
                return new Dictionary<Helper.GROUPS, int>()
            {
                { Helper.GROUPS.PROPOSED, uiBase.GetButtonColor(this.button_ProposedColor)},
                { Helper.GROUPS.EXISTING, uiBase.GetButtonColor(this.button_ExistingColor)  },
                { Helper.GROUPS.SURROUNDING, uiBase.GetButtonColor(this.button_SurroundingColor)  }
            };
            }
        }

        /// <summary>
        /// The default of 2 matches the slider's designer value. It is written by LoadUI and the
        /// Scroll handler and sent by ApplyNewUpdates only while pathLengthChanged is set.
        /// </summary>
        private int pathLen = 2;
        /// <summary>
        /// Set only by the Scroll handler. Cleared by LoadUI and ApplyNewUpdates.
        /// </summary>
        private bool pathLengthChanged;

        /// <summary>
        /// Mirrors the radio buttons. The default matches rdbtn_globalIllum being checked in the
        /// designer.
        /// </summary>
        Helper.ShadingMode shade_mode = Helper.ShadingMode.GLOBAL_ILLUMINATIUON;

        public GPUGeneralCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes both arguments to the base constructor before the controls are built.
        /// </summary>
        public GPUGeneralCtrl(RenderWrapper optixObj, ZENVELORBase uibase) : base(optixObj, uibase)
        {
            InitializeComponent();
        }

        public override void LoadUI(ImageDetails settings)
        {
            // isLoadingUI stays true for the whole load so the group and shading handlers ignore
            // the events raised while controls are filled.
            isLoadingUI = true;
            // The static selectedGroup is set before PopulateRenderingGroups, which receives it as
            // the group to show.
            selectedGroup = settings.RenderingGroup;
            uiBase.PopulateRenderingGroups(this.cmb_group, GPUMainPanelCtrl.selectedGroup, true);
            // Bounces drives the slider, the pathLen field and the label together, so
            // ApplyNewUpdates later sends the loaded value unless the slider moves. The designer
            // range is 0 to 10, so a saved bounce count outside it is not clamped here.
            this.colorSlider_pathLen.Value = pathLen = settings.Bounces;

            this.label_pathLen.Text = pathLen.ToString("F1");

            // Both radios are assigned from the mode because the shared handler is suppressed
            // during load. shade_mode therefore comes straight from settings.
            shade_mode = settings.ShadingMode;
            this.rdbtn_globalIllum.Checked = shade_mode == Helper.ShadingMode.GLOBAL_ILLUMINATIUON;
            this.rdbtn_LocalShading.Checked = shade_mode == Helper.ShadingMode.CONCEPTUAL_SHADING;

            this.comboBox_ImageFormat.Text = string.IsNullOrWhiteSpace(settings.Extension) ? "png" : settings.Extension;
            // Zero means an unset colour, so Existing falls back to red and Surrounding to gray.
            // Transparent black (ARGB 0) cannot be stored as a chosen colour. Proposed gets no
            // fallback.
            if (settings.ShadowExistingGroupColor == default(Int32))
                settings.ShadowExistingGroupColor = Color.Red.ToArgb();
            // The fallbacks are written back into settings, so loading also changes the caller's
            // object, not just the buttons.
            if (settings.ShadowSurroundingGroupColor == default(Int32))
                settings.ShadowSurroundingGroupColor = Color.Gray.ToArgb();
            // Checking this box raises its CheckedChanged, which forwards to the group handler.
            // That handler returns early because isLoadingUI is still true.
            this.bigCheckBox_OverrideGroupColors.Checked = settings.UseFixedColorForProposed;
            // Proposed is applied as stored, even when it is zero.
            uiBase.SetButtonColor(this.button_ProposedColor, settings.ShadowProposedGroupColor);
            uiBase.SetButtonColor(this.button_ExistingColor, settings.ShadowExistingGroupColor);
            uiBase.SetButtonColor(this.button_SurroundingColor, settings.ShadowSurroundingGroupColor);

            // The flags are cleared last because setting the radio buttons, slider and combo boxes
            // above can raise change events. Loading alone must never count as a user edit.
            changed = false;
            isLoadingUI = false;
            pathLengthChanged = false;
        }

        /// <summary>
        /// Reads the controls directly, not the pathLen or shade_mode fields. Any radio state other
        /// than global illumination checked saves CONCEPTUAL_SHADING.
        /// </summary>
        public override void SaveUI(ImageDetails settings)
        {
            // This cast assumes cmb_group has a selected GROUPS item. A null selection would throw
            // here.
            settings.RenderingGroup = (Helper.GROUPS)cmb_group.SelectedItem;
            // The decimal value is truncated toward zero, the same way as in the Scroll handler.
            settings.Bounces = (int)this.colorSlider_pathLen.Value;
            settings.ShadingMode = this.rdbtn_globalIllum.Checked ? Helper.ShadingMode.GLOBAL_ILLUMINATIUON : Helper.ShadingMode.CONCEPTUAL_SHADING;
            // An empty format text is saved as it stands, while ImageFormat and LoadUI read empty
            // as "png".
            settings.Extension = this.comboBox_ImageFormat.Text;
            settings.UseFixedColorForProposed = this.bigCheckBox_OverrideGroupColors.Checked;
            // The colours are saved as the buttons show them, with no zero fallback.
            settings.ShadowProposedGroupColor = uiBase.GetButtonColor(this.button_ProposedColor);
            settings.ShadowExistingGroupColor = uiBase.GetButtonColor(this.button_ExistingColor);
            settings.ShadowSurroundingGroupColor = uiBase.GetButtonColor(this.button_SurroundingColor);
        }

        #region =========================  U I   E V E N T S    =================================

        /// <summary>
        /// Consumes the flags set by the handlers and sends the cached fields, not the live control
        /// values.
        /// </summary>
        public override int ApplyNewUpdates()
        {
            int status = -1;
            try
            {
                // The shading mode is pushed only when it changed, and status becomes 0 only in
                // that case. A bounce-only change still returns -1.
                if (this.changed)
                {
                    this.gpuApp.SetShadingMode(shade_mode);
                    status = 0;
                }

                if (this.pathLengthChanged)
                {
                    this.gpuApp.SetPathLength(pathLen);
                }
            }
            catch (Exception ex)
            {
                // If SetShadingMode succeeds and SetPathLength then throws, status drops back from
                // 0 to -1.
                status = -1;
                Helper.Logger.Log(ex);
            }
            finally
            {
                // Both flags are cleared even when the renderer call throws, so a failed update is
                // not retried on the next apply.
                this.changed = false;
                this.pathLengthChanged = false;
            }
            return status;
        }

        /// <summary>
        /// Both radio buttons share this handler. Only the state of rdbtn_LocalShading decides the
        /// mode, so the unchecked half of a switch gives the same result and changed is set once.
        /// </summary>
        private void rdbtn_globalIllum_CheckedChanged(object sender, EventArgs e)
        {
            if (isLoadingUI) return;

            // Global illumination is the default, so only rdbtn_LocalShading being checked selects
            // conceptual shading.
            Helper.ShadingMode _shade_mode = Helper.ShadingMode.GLOBAL_ILLUMINATIUON;

            if (this.rdbtn_LocalShading.Checked)
                _shade_mode = Helper.ShadingMode.CONCEPTUAL_SHADING;

            // Switching away and back before an apply leaves changed true. The next apply then
            // resends the same mode.
            if (_shade_mode != shade_mode)
            {
                shade_mode = _shade_mode;
                this.changed = true;
            }
        }

        private void colorSlider_pathLen_Scroll(object sender, ScrollEventArgs e)
        {
            // The slider value is a decimal and is cut to an int. "F1" then shows it with one
            // decimal, e.g. 3 becomes "3.0".
            pathLen = (int)(this.colorSlider_pathLen.Value);

            this.label_pathLen.Text = pathLen.ToString("F1");
            // Set on every scroll, even one that ends on the same value, so the next apply resends
            // pathLen.
            pathLengthChanged = true;
        }

        private void chk_openImg_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void cmb_group_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skipped during load and when nothing is selected. With no selection the cast below
            // would fail.
            if (isLoadingUI || this.cmb_group.SelectedItem == null)
                return;

            try
            {
                // Updates the static group shared through GPUMainPanelCtrl, which the args below
                // carry to listeners.
                selectedGroup = (Helper.GROUPS)cmb_group.SelectedItem;
                JobArgs args;
                // The Data array holds the panel identifier GPUDlgFuncs.General first and the new
                // group second.
                args = new JobArgs
                {
                    Data = new object[]
                {
                    GPUDlgFuncs.General, GPUMainPanelCtrl.selectedGroup,
                },
                    Status = Helper.JobStatus.GROUP_CHANGED,
                };

                this.notificationEvents.OnNotify(this, args);

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// During LoadUI, or with no group selected, the forwarded call returns without notifying.
        /// </summary>
        private void bigCheckBox_OverrideGroupColors_CheckedChanged(object sender, EventArgs e)
        {
            // Toggling the override reuses the group-changed notification so listeners re-render
            // with or without fixed colours.
            cmb_group_SelectedIndexChanged(sender, e);
        }

        /// <summary>
        /// Shared by all three colour buttons. It only recolours the clicked button and sets no
        /// dirty flag. The new colour reaches settings through SaveUI or the OverrideColorsByGroups
        /// getter.
        /// </summary>
        private void button_GroupColor_Click(object sender, EventArgs e)
        {
            var button = sender as Button;
            if (button == null)
                return;
            uiBase.SetButtonColorFromDialog(button);
        }

        #endregion

        #region Component designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Child resources are released only on an explicit dispose, while the base call runs
            // in both cases.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        System.ComponentModel.IContainer components;
        private BigRadioButton rdbtn_globalIllum;
        private BigRadioButton rdbtn_LocalShading;
        System.Windows.Forms.Label label8;
        System.Windows.Forms.Label label_pathLen;
        private ColorSlider.ColorSlider colorSlider_pathLen;
        BigCheckBox chk_openImg;
        private System.Windows.Forms.ComboBox cmb_group;
        private System.Windows.Forms.ComboBox comboBox_ImageFormat;
        private System.Windows.Forms.Label label1;
        private BigCheckBox bigCheckBox_OverrideGroupColors;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button button_ProposedColor;
        private System.Windows.Forms.Button button_ExistingColor;
        private System.Windows.Forms.Button button_SurroundingColor;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// Builds the layout and its starting values: slider range 0 to 10 at 2, path tracing
        /// checked, open image checked, and the formats png and tiff. Both radios share one
        /// CheckedChanged handler, and the three colour buttons share one Click handler. It also
        /// moves the inherited btn_Start and label_info2. Each SetChildIndex call sends its control
        /// to index 0, so the last call wins and btn_Start ends up frontmost.
        /// </summary>
        private void InitializeComponent()
        {
            this.rdbtn_globalIllum = new ZENVELOR.Controls.GPUControls.BigRadioButton();
            this.rdbtn_LocalShading = new ZENVELOR.Controls.GPUControls.BigRadioButton();
            this.label8 = new System.Windows.Forms.Label();
            this.label_pathLen = new System.Windows.Forms.Label();
            this.colorSlider_pathLen = new ColorSlider.ColorSlider();
            this.chk_openImg = new ZENVELOR.Controls.GPUControls.BigCheckBox();
            this.cmb_group = new System.Windows.Forms.ComboBox();
            this.comboBox_ImageFormat = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.bigCheckBox_OverrideGroupColors = new ZENVELOR.Controls.GPUControls.BigCheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.button_ProposedColor = new System.Windows.Forms.Button();
            this.button_ExistingColor = new System.Windows.Forms.Button();
            this.button_SurroundingColor = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btn_Start
            // 
            this.btn_Start.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.btn_Start.Location = new System.Drawing.Point(7, 576);
            // 
            // label_info2
            // 
            this.label_info2.Location = new System.Drawing.Point(49, 587);
            // 
            // rdbtn_globalIllum
            // 
            this.rdbtn_globalIllum.Checked = true;
            this.rdbtn_globalIllum.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.rdbtn_globalIllum.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.rdbtn_globalIllum.ForeColor = System.Drawing.Color.White;
            this.rdbtn_globalIllum.Location = new System.Drawing.Point(9, 131);
            this.rdbtn_globalIllum.Name = "rdbtn_globalIllum";
            this.rdbtn_globalIllum.Size = new System.Drawing.Size(200, 24);
            this.rdbtn_globalIllum.TabIndex = 6;
            this.rdbtn_globalIllum.TabStop = true;
            this.rdbtn_globalIllum.Text = "  Path Tracing";
            this.rdbtn_globalIllum.UseVisualStyleBackColor = true;
            this.rdbtn_globalIllum.CheckedChanged += new System.EventHandler(this.rdbtn_globalIllum_CheckedChanged);
            // 
            // rdbtn_LocalShading
            // 
            this.rdbtn_LocalShading.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.rdbtn_LocalShading.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.rdbtn_LocalShading.ForeColor = System.Drawing.Color.White;
            this.rdbtn_LocalShading.Location = new System.Drawing.Point(9, 161);
            this.rdbtn_LocalShading.Name = "rdbtn_LocalShading";
            this.rdbtn_LocalShading.Size = new System.Drawing.Size(200, 24);
            this.rdbtn_LocalShading.TabIndex = 8;
            this.rdbtn_LocalShading.Text = "  Conceptual";
            this.rdbtn_LocalShading.UseVisualStyleBackColor = true;
            this.rdbtn_LocalShading.CheckedChanged += new System.EventHandler(this.rdbtn_globalIllum_CheckedChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.ForeColor = System.Drawing.Color.White;
            this.label8.Location = new System.Drawing.Point(6, 205);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(84, 17);
            this.label8.TabIndex = 56;
            this.label8.Text = "Path Length";
            // 
            // label_pathLen
            // 
            this.label_pathLen.Font = new System.Drawing.Font("Times New Roman", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_pathLen.ForeColor = System.Drawing.Color.White;
            this.label_pathLen.Location = new System.Drawing.Point(210, 235);
            this.label_pathLen.Name = "label_pathLen";
            this.label_pathLen.Size = new System.Drawing.Size(44, 24);
            this.label_pathLen.TabIndex = 55;
            this.label_pathLen.Text = "2";
            // 
            // colorSlider_pathLen
            // 
            this.colorSlider_pathLen.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(77)))), ((int)(((byte)(95)))));
            this.colorSlider_pathLen.BarPenColorBottom = System.Drawing.Color.FromArgb(((int)(((byte)(87)))), ((int)(((byte)(94)))), ((int)(((byte)(110)))));
            this.colorSlider_pathLen.BarPenColorTop = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(60)))), ((int)(((byte)(74)))));
            this.colorSlider_pathLen.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.colorSlider_pathLen.DrawFocusRectangle = true;
            this.colorSlider_pathLen.ElapsedInnerColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(56)))), ((int)(((byte)(152)))));
            this.colorSlider_pathLen.ElapsedPenColorBottom = System.Drawing.Color.FromArgb(((int)(((byte)(99)))), ((int)(((byte)(130)))), ((int)(((byte)(208)))));
            this.colorSlider_pathLen.ElapsedPenColorTop = System.Drawing.Color.FromArgb(((int)(((byte)(95)))), ((int)(((byte)(140)))), ((int)(((byte)(180)))));
            this.colorSlider_pathLen.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F);
            this.colorSlider_pathLen.ForeColor = System.Drawing.Color.White;
            this.colorSlider_pathLen.LargeChange = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.colorSlider_pathLen.Location = new System.Drawing.Point(9, 235);
            this.colorSlider_pathLen.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.colorSlider_pathLen.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.colorSlider_pathLen.Name = "colorSlider_pathLen";
            this.colorSlider_pathLen.ScaleDivisions = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.colorSlider_pathLen.ScaleSubDivisions = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.colorSlider_pathLen.ShowDivisionsText = false;
            this.colorSlider_pathLen.ShowSmallScale = false;
            this.colorSlider_pathLen.Size = new System.Drawing.Size(195, 24);
            this.colorSlider_pathLen.SmallChange = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.colorSlider_pathLen.TabIndex = 54;
            this.colorSlider_pathLen.Text = "colorSlider2";
            this.colorSlider_pathLen.ThumbInnerColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(56)))), ((int)(((byte)(152)))));
            this.colorSlider_pathLen.ThumbPenColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(56)))), ((int)(((byte)(152)))));
            this.colorSlider_pathLen.ThumbRoundRectSize = new System.Drawing.Size(12, 12);
            this.colorSlider_pathLen.ThumbSize = new System.Drawing.Size(12, 12);
            this.colorSlider_pathLen.TickAdd = 0F;
            this.colorSlider_pathLen.TickColor = System.Drawing.Color.White;
            this.colorSlider_pathLen.TickDivide = 0F;
            this.colorSlider_pathLen.TickStyle = System.Windows.Forms.TickStyle.None;
            this.colorSlider_pathLen.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.colorSlider_pathLen.Scroll += new System.Windows.Forms.ScrollEventHandler(this.colorSlider_pathLen_Scroll);
            // 
            // chk_openImg
            // 
            this.chk_openImg.Checked = true;
            this.chk_openImg.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_openImg.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.chk_openImg.ForeColor = System.Drawing.Color.White;
            this.chk_openImg.Location = new System.Drawing.Point(7, 289);
            this.chk_openImg.Name = "chk_openImg";
            this.chk_openImg.Size = new System.Drawing.Size(200, 24);
            this.chk_openImg.TabIndex = 57;
            this.chk_openImg.Text = "  Open Snapshot Image";
            this.chk_openImg.UseVisualStyleBackColor = true;
            this.chk_openImg.CheckedChanged += new System.EventHandler(this.chk_openImg_CheckedChanged);
            // 
            // cmb_group
            // 
            this.cmb_group.BackColor = System.Drawing.Color.White;
            this.cmb_group.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_group.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmb_group.Font = new System.Drawing.Font("Times New Roman", 12F);
            this.cmb_group.FormattingEnabled = true;
            this.cmb_group.Location = new System.Drawing.Point(9, 76);
            this.cmb_group.Name = "cmb_group";
            this.cmb_group.Size = new System.Drawing.Size(200, 27);
            this.cmb_group.TabIndex = 58;
            this.cmb_group.SelectedIndexChanged += new System.EventHandler(this.cmb_group_SelectedIndexChanged);
            // 
            // comboBox_ImageFormat
            // 
            this.comboBox_ImageFormat.BackColor = System.Drawing.Color.White;
            this.comboBox_ImageFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_ImageFormat.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBox_ImageFormat.Font = new System.Drawing.Font("Times New Roman", 12F);
            this.comboBox_ImageFormat.FormattingEnabled = true;
            this.comboBox_ImageFormat.Items.AddRange(new object[] {
            "png",
            "tiff"});
            this.comboBox_ImageFormat.Location = new System.Drawing.Point(110, 328);
            this.comboBox_ImageFormat.Name = "comboBox_ImageFormat";
            this.comboBox_ImageFormat.Size = new System.Drawing.Size(97, 27);
            this.comboBox_ImageFormat.TabIndex = 65;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(4, 334);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(96, 17);
            this.label1.TabIndex = 66;
            this.label1.Text = "Image Format";
            // 
            // bigCheckBox_OverrideGroupColors
            // 
            this.bigCheckBox_OverrideGroupColors.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.bigCheckBox_OverrideGroupColors.ForeColor = System.Drawing.Color.White;
            this.bigCheckBox_OverrideGroupColors.Location = new System.Drawing.Point(6, 19);
            this.bigCheckBox_OverrideGroupColors.Name = "bigCheckBox_OverrideGroupColors";
            this.bigCheckBox_OverrideGroupColors.Size = new System.Drawing.Size(222, 24);
            this.bigCheckBox_OverrideGroupColors.TabIndex = 67;
            this.bigCheckBox_OverrideGroupColors.Text = "  Override Colors For Groups";
            this.bigCheckBox_OverrideGroupColors.UseVisualStyleBackColor = true;
            this.bigCheckBox_OverrideGroupColors.CheckedChanged += new System.EventHandler(this.bigCheckBox_OverrideGroupColors_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(6, 60);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 17);
            this.label2.TabIndex = 69;
            this.label2.Text = "Proposed";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Location = new System.Drawing.Point(6, 103);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(57, 17);
            this.label3.TabIndex = 71;
            this.label3.Text = "Existing";
            // 
            // button_ProposedColor
            // 
            this.button_ProposedColor.Location = new System.Drawing.Point(175, 55);
            this.button_ProposedColor.Name = "button_ProposedColor";
            this.button_ProposedColor.Size = new System.Drawing.Size(25, 25);
            this.button_ProposedColor.TabIndex = 68;
            this.button_ProposedColor.UseVisualStyleBackColor = true;
            this.button_ProposedColor.Click += new System.EventHandler(this.button_GroupColor_Click);
            // 
            // button_ExistingColor
            // 
            this.button_ExistingColor.Location = new System.Drawing.Point(175, 98);
            this.button_ExistingColor.Name = "button_ExistingColor";
            this.button_ExistingColor.Size = new System.Drawing.Size(25, 25);
            this.button_ExistingColor.TabIndex = 72;
            this.button_ExistingColor.UseVisualStyleBackColor = true;
            this.button_ExistingColor.Click += new System.EventHandler(this.button_GroupColor_Click);
            // 
            // button_SurroundingColor
            // 
            this.button_SurroundingColor.Location = new System.Drawing.Point(175, 138);
            this.button_SurroundingColor.Name = "button_SurroundingColor";
            this.button_SurroundingColor.Size = new System.Drawing.Size(25, 25);
            this.button_SurroundingColor.TabIndex = 74;
            this.button_SurroundingColor.UseVisualStyleBackColor = true;
            this.button_SurroundingColor.Click += new System.EventHandler(this.button_GroupColor_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.Color.White;
            this.label4.Location = new System.Drawing.Point(5, 143);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(85, 17);
            this.label4.TabIndex = 73;
            this.label4.Text = "Surrounding";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.bigCheckBox_OverrideGroupColors);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.button_ProposedColor);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.button_SurroundingColor);
            this.groupBox1.Controls.Add(this.button_ExistingColor);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Location = new System.Drawing.Point(9, 371);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(245, 178);
            this.groupBox1.TabIndex = 75;
            this.groupBox1.TabStop = false;
            // 
            // GPUGeneralCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBox_ImageFormat);
            this.Controls.Add(this.cmb_group);
            this.Controls.Add(this.chk_openImg);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label_pathLen);
            this.Controls.Add(this.colorSlider_pathLen);
            this.Controls.Add(this.rdbtn_LocalShading);
            this.Controls.Add(this.rdbtn_globalIllum);
            this.Name = "GPUGeneralCtrl";
            this.Size = new System.Drawing.Size(299, 615);
            this.Controls.SetChildIndex(this.rdbtn_globalIllum, 0);
            this.Controls.SetChildIndex(this.rdbtn_LocalShading, 0);
            this.Controls.SetChildIndex(this.colorSlider_pathLen, 0);
            this.Controls.SetChildIndex(this.label_pathLen, 0);
            this.Controls.SetChildIndex(this.label8, 0);
            this.Controls.SetChildIndex(this.chk_openImg, 0);
            this.Controls.SetChildIndex(this.cmb_group, 0);
            this.Controls.SetChildIndex(this.comboBox_ImageFormat, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.label_info2, 0);
            this.Controls.SetChildIndex(this.btn_Start, 0);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}

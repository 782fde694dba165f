namespace ZENVELOR.CommonForms
{
    partial class WinResultCtrl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label10 = new System.Windows.Forms.Label();
            this.txtWntrRtio = new System.Windows.Forms.TextBox();
            this.txtAnlRtio = new System.Windows.Forms.TextBox();
            this.txtVSCRtio = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.btnFullprviw = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.txt_RsltWntrPro = new System.Windows.Forms.TextBox();
            this.txt_RsltWntrExt = new System.Windows.Forms.TextBox();
            this.txt_RsltAnulPro = new System.Windows.Forms.TextBox();
            this.txt_RsltAnulExt = new System.Windows.Forms.TextBox();
            this.txt_RsltWndEx = new System.Windows.Forms.TextBox();
            this.txt_RsltWndPro = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbImgs = new System.Windows.Forms.ComboBox();
            this.comboBox_items = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(177, 368);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(32, 13);
            this.label10.TabIndex = 85;
            this.label10.Text = "Ratio";
            // 
            // txtWntrRtio
            // 
            this.txtWntrRtio.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtWntrRtio.Location = new System.Drawing.Point(168, 443);
            this.txtWntrRtio.Name = "txtWntrRtio";
            this.txtWntrRtio.Size = new System.Drawing.Size(47, 20);
            this.txtWntrRtio.TabIndex = 84;
            this.txtWntrRtio.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtAnlRtio
            // 
            this.txtAnlRtio.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtAnlRtio.Location = new System.Drawing.Point(168, 417);
            this.txtAnlRtio.Name = "txtAnlRtio";
            this.txtAnlRtio.Size = new System.Drawing.Size(47, 20);
            this.txtAnlRtio.TabIndex = 83;
            this.txtAnlRtio.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtVSCRtio
            // 
            this.txtVSCRtio.BackColor = System.Drawing.SystemColors.Window;
            this.txtVSCRtio.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtVSCRtio.Location = new System.Drawing.Point(168, 387);
            this.txtVSCRtio.Name = "txtVSCRtio";
            this.txtVSCRtio.Size = new System.Drawing.Size(48, 20);
            this.txtVSCRtio.TabIndex = 82;
            this.txtVSCRtio.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(15, 390);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(28, 13);
            this.label9.TabIndex = 81;
            this.label9.Text = "VSC";
            // 
            // btnFullprviw
            // 
            this.btnFullprviw.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFullprviw.Location = new System.Drawing.Point(2, 325);
            this.btnFullprviw.Name = "btnFullprviw";
            this.btnFullprviw.Size = new System.Drawing.Size(285, 23);
            this.btnFullprviw.TabIndex = 80;
            this.btnFullprviw.Text = "Full preview";
            this.btnFullprviw.UseVisualStyleBackColor = true;
            this.btnFullprviw.Click += new System.EventHandler(this.btnFullprviw_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(5, 446);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(38, 13);
            this.label8.TabIndex = 79;
            this.label8.Text = "Winter";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(3, 420);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(40, 13);
            this.label7.TabIndex = 78;
            this.label7.Text = "Annual";
            // 
            // txt_RsltWntrPro
            // 
            this.txt_RsltWntrPro.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_RsltWntrPro.Location = new System.Drawing.Point(105, 443);
            this.txt_RsltWntrPro.Name = "txt_RsltWntrPro";
            this.txt_RsltWntrPro.Size = new System.Drawing.Size(47, 20);
            this.txt_RsltWntrPro.TabIndex = 77;
            this.txt_RsltWntrPro.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txt_RsltWntrExt
            // 
            this.txt_RsltWntrExt.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_RsltWntrExt.Location = new System.Drawing.Point(49, 443);
            this.txt_RsltWntrExt.Name = "txt_RsltWntrExt";
            this.txt_RsltWntrExt.Size = new System.Drawing.Size(48, 20);
            this.txt_RsltWntrExt.TabIndex = 76;
            this.txt_RsltWntrExt.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txt_RsltAnulPro
            // 
            this.txt_RsltAnulPro.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_RsltAnulPro.Location = new System.Drawing.Point(105, 417);
            this.txt_RsltAnulPro.Name = "txt_RsltAnulPro";
            this.txt_RsltAnulPro.Size = new System.Drawing.Size(47, 20);
            this.txt_RsltAnulPro.TabIndex = 75;
            this.txt_RsltAnulPro.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txt_RsltAnulExt
            // 
            this.txt_RsltAnulExt.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_RsltAnulExt.Location = new System.Drawing.Point(49, 417);
            this.txt_RsltAnulExt.Name = "txt_RsltAnulExt";
            this.txt_RsltAnulExt.Size = new System.Drawing.Size(48, 20);
            this.txt_RsltAnulExt.TabIndex = 74;
            this.txt_RsltAnulExt.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txt_RsltWndEx
            // 
            this.txt_RsltWndEx.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_RsltWndEx.ForeColor = System.Drawing.Color.Green;
            this.txt_RsltWndEx.Location = new System.Drawing.Point(49, 387);
            this.txt_RsltWndEx.Name = "txt_RsltWndEx";
            this.txt_RsltWndEx.Size = new System.Drawing.Size(48, 20);
            this.txt_RsltWndEx.TabIndex = 73;
            this.txt_RsltWndEx.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txt_RsltWndPro
            // 
            this.txt_RsltWndPro.BackColor = System.Drawing.SystemColors.Window;
            this.txt_RsltWndPro.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_RsltWndPro.ForeColor = System.Drawing.Color.Red;
            this.txt_RsltWndPro.Location = new System.Drawing.Point(105, 387);
            this.txt_RsltWndPro.Name = "txt_RsltWndPro";
            this.txt_RsltWndPro.Size = new System.Drawing.Size(48, 20);
            this.txt_RsltWndPro.TabIndex = 72;
            this.txt_RsltWndPro.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(103, 368);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(52, 13);
            this.label5.TabIndex = 71;
            this.label5.Text = "Proposed";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(52, 368);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(43, 13);
            this.label3.TabIndex = 70;
            this.label3.Text = "Existing";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.ErrorImage = null;
            this.pictureBox1.Image = global::ZENVELOR.Properties.Resources.no_photo;
            this.pictureBox1.Location = new System.Drawing.Point(5, 68);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(282, 251);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 69;
            this.pictureBox1.TabStop = false;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(2, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(44, 13);
            this.label2.TabIndex = 68;
            this.label2.Text = "Images:";
            // 
            // cmbImgs
            // 
            this.cmbImgs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbImgs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbImgs.FormattingEnabled = true;
            this.cmbImgs.Location = new System.Drawing.Point(48, 41);
            this.cmbImgs.Name = "cmbImgs";
            this.cmbImgs.Size = new System.Drawing.Size(239, 21);
            this.cmbImgs.TabIndex = 67;
            this.cmbImgs.SelectedIndexChanged += new System.EventHandler(this.cmbImgs_SelectedIndexChanged);
            // 
            // comboBox_items
            // 
            this.comboBox_items.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_items.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_items.FormattingEnabled = true;
            this.comboBox_items.Location = new System.Drawing.Point(5, 14);
            this.comboBox_items.Name = "comboBox_items";
            this.comboBox_items.Size = new System.Drawing.Size(282, 21);
            this.comboBox_items.TabIndex = 86;
            this.comboBox_items.SelectionChangeCommitted += new System.EventHandler(this.comboBox_items_SelectionChangeCommitted);
            // 
            // WinResultCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.comboBox_items);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.txtWntrRtio);
            this.Controls.Add(this.txtAnlRtio);
            this.Controls.Add(this.txtVSCRtio);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.btnFullprviw);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txt_RsltWntrPro);
            this.Controls.Add(this.txt_RsltWntrExt);
            this.Controls.Add(this.txt_RsltAnulPro);
            this.Controls.Add(this.txt_RsltAnulExt);
            this.Controls.Add(this.txt_RsltWndEx);
            this.Controls.Add(this.txt_RsltWndPro);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cmbImgs);
            this.Name = "WinResultCtrl";
            this.Size = new System.Drawing.Size(290, 489);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox txtWntrRtio;
        private System.Windows.Forms.TextBox txtAnlRtio;
        private System.Windows.Forms.TextBox txtVSCRtio;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button btnFullprviw;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txt_RsltWntrPro;
        private System.Windows.Forms.TextBox txt_RsltWntrExt;
        private System.Windows.Forms.TextBox txt_RsltAnulPro;
        private System.Windows.Forms.TextBox txt_RsltAnulExt;
        private System.Windows.Forms.TextBox txt_RsltWndEx;
        private System.Windows.Forms.TextBox txt_RsltWndPro;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmbImgs;
        private System.Windows.Forms.ComboBox comboBox_items;
    }
}

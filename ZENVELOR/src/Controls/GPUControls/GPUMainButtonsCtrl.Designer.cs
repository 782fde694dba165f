using System.Drawing;

namespace ZENVELOR.Controls.GPUControls
{
	partial class GPUMainButtonsCtrl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GPUMainButtonsCtrl));
            this.btn_Tonemapper = new System.Windows.Forms.Button();
            this.btn_Material = new System.Windows.Forms.Button();
            this.btn_Camera = new System.Windows.Forms.Button();
            this.btn_Sky = new System.Windows.Forms.Button();
            this.btn_Layer = new System.Windows.Forms.Button();
            this.btn_General = new System.Windows.Forms.Button();
            this.button_SaveSnapshot = new System.Windows.Forms.Button();
            this.btn_Falsecolor = new System.Windows.Forms.Button();
            this.btn_Shadow = new System.Windows.Forms.Button();
            this.label_info = new System.Windows.Forms.Label();
            this.textBox_Resolution = new System.Windows.Forms.TextBox();
            this.button_Resize = new System.Windows.Forms.Button();
            this.checkBox_SetResolutionToDialogSize = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // btn_Start
            // 
            this.btn_Start.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.btn_Start.Location = new System.Drawing.Point(7, 569);
            // 
            // label_info2
            // 
            this.label_info2.Location = new System.Drawing.Point(49, 555);
            // 
            // btn_Tonemapper
            // 
            this.btn_Tonemapper.BackColor = System.Drawing.Color.LightGray;
            this.btn_Tonemapper.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.btn_Tonemapper.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_Tonemapper.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_Tonemapper.Location = new System.Drawing.Point(7, 523);
            this.btn_Tonemapper.Name = "btn_Tonemapper";
            this.btn_Tonemapper.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.btn_Tonemapper.Size = new System.Drawing.Size(210, 40);
            this.btn_Tonemapper.TabIndex = 0;
            this.btn_Tonemapper.Text = "Tonemapper";
            this.btn_Tonemapper.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_Tonemapper.UseVisualStyleBackColor = false;
            this.btn_Tonemapper.Visible = false;
            this.btn_Tonemapper.Click += new System.EventHandler(this.btn_Camera_Click);
            // 
            // btn_Material
            // 
            this.btn_Material.BackColor = System.Drawing.Color.LightGray;
            this.btn_Material.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.btn_Material.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_Material.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_Material.Location = new System.Drawing.Point(6, 209);
            this.btn_Material.Name = "btn_Material";
            this.btn_Material.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.btn_Material.Size = new System.Drawing.Size(210, 40);
            this.btn_Material.TabIndex = 1;
            this.btn_Material.Text = "Materials";
            this.btn_Material.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_Material.UseVisualStyleBackColor = false;
            this.btn_Material.Click += new System.EventHandler(this.btn_Camera_Click);
            // 
            // btn_Camera
            // 
            this.btn_Camera.BackColor = System.Drawing.Color.LightGray;
            this.btn_Camera.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.btn_Camera.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_Camera.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_Camera.Location = new System.Drawing.Point(6, 117);
            this.btn_Camera.Name = "btn_Camera";
            this.btn_Camera.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.btn_Camera.Size = new System.Drawing.Size(210, 40);
            this.btn_Camera.TabIndex = 2;
            this.btn_Camera.Text = "Camera";
            this.btn_Camera.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_Camera.UseVisualStyleBackColor = false;
            this.btn_Camera.Click += new System.EventHandler(this.btn_Camera_Click);
            // 
            // btn_Sky
            // 
            this.btn_Sky.BackColor = System.Drawing.Color.LightGray;
            this.btn_Sky.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.btn_Sky.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_Sky.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_Sky.Location = new System.Drawing.Point(6, 163);
            this.btn_Sky.Name = "btn_Sky";
            this.btn_Sky.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.btn_Sky.Size = new System.Drawing.Size(210, 40);
            this.btn_Sky.TabIndex = 3;
            this.btn_Sky.Text = "Sky && Ground";
            this.btn_Sky.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_Sky.UseVisualStyleBackColor = false;
            this.btn_Sky.Click += new System.EventHandler(this.btn_Camera_Click);
            // 
            // btn_Layer
            // 
            this.btn_Layer.BackColor = System.Drawing.Color.LightGray;
            this.btn_Layer.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.btn_Layer.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_Layer.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_Layer.Location = new System.Drawing.Point(6, 255);
            this.btn_Layer.Name = "btn_Layer";
            this.btn_Layer.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.btn_Layer.Size = new System.Drawing.Size(210, 40);
            this.btn_Layer.TabIndex = 4;
            this.btn_Layer.Text = "Layers";
            this.btn_Layer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_Layer.UseVisualStyleBackColor = false;
            this.btn_Layer.Click += new System.EventHandler(this.btn_Camera_Click);
            // 
            // btn_General
            // 
            this.btn_General.BackColor = System.Drawing.Color.LightGray;
            this.btn_General.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.btn_General.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_General.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_General.Location = new System.Drawing.Point(7, 71);
            this.btn_General.Name = "btn_General";
            this.btn_General.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.btn_General.Size = new System.Drawing.Size(210, 40);
            this.btn_General.TabIndex = 5;
            this.btn_General.Text = "General";
            this.btn_General.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_General.UseVisualStyleBackColor = false;
            this.btn_General.Click += new System.EventHandler(this.btn_Camera_Click);
            // 
            // button_SaveSnapshot
            // 
            this.button_SaveSnapshot.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_SaveSnapshot.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.button_SaveSnapshot.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_SaveSnapshot.BackgroundImage")));
            this.button_SaveSnapshot.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button_SaveSnapshot.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.button_SaveSnapshot.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_SaveSnapshot.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_SaveSnapshot.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_SaveSnapshot.Location = new System.Drawing.Point(7, 568);
            this.button_SaveSnapshot.Name = "button_SaveSnapshot";
            this.button_SaveSnapshot.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.button_SaveSnapshot.Size = new System.Drawing.Size(36, 36);
            this.button_SaveSnapshot.TabIndex = 6;
            this.button_SaveSnapshot.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_SaveSnapshot.UseVisualStyleBackColor = false;
            this.button_SaveSnapshot.Click += new System.EventHandler(this.button_SaveSnapshot_Click);
            // 
            // btn_Falsecolor
            // 
            this.btn_Falsecolor.BackColor = System.Drawing.Color.LightGray;
            this.btn_Falsecolor.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.btn_Falsecolor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_Falsecolor.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_Falsecolor.Location = new System.Drawing.Point(6, 301);
            this.btn_Falsecolor.Name = "btn_Falsecolor";
            this.btn_Falsecolor.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.btn_Falsecolor.Size = new System.Drawing.Size(210, 40);
            this.btn_Falsecolor.TabIndex = 8;
            this.btn_Falsecolor.Text = "Falsecolor";
            this.btn_Falsecolor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_Falsecolor.UseVisualStyleBackColor = false;
            this.btn_Falsecolor.Click += new System.EventHandler(this.btn_Camera_Click);
            // 
            // btn_Shadow
            // 
            this.btn_Shadow.BackColor = System.Drawing.Color.LightGray;
            this.btn_Shadow.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.btn_Shadow.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_Shadow.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_Shadow.Location = new System.Drawing.Point(7, 347);
            this.btn_Shadow.Name = "btn_Shadow";
            this.btn_Shadow.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.btn_Shadow.Size = new System.Drawing.Size(210, 40);
            this.btn_Shadow.TabIndex = 9;
            this.btn_Shadow.Text = "Shadow";
            this.btn_Shadow.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_Shadow.UseVisualStyleBackColor = false;
            this.btn_Shadow.Click += new System.EventHandler(this.btn_Camera_Click);
            // 
            // label_info
            // 
            this.label_info.AutoSize = true;
            this.label_info.Font = new System.Drawing.Font("Times New Roman", 9F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))));
            this.label_info.ForeColor = System.Drawing.Color.White;
            this.label_info.Location = new System.Drawing.Point(6, 481);
            this.label_info.Name = "label_info";
            this.label_info.Size = new System.Drawing.Size(183, 30);
            this.label_info.TabIndex = 48;
            this.label_info.Text = "* setup the Materials Map to enable\r\n the grayed out buttons.";
            // 
            // textBox_Resolution
            // 
			this.textBox_Resolution.Font = new System.Drawing.Font("Times New Roman", 9.1F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold))));
            this.textBox_Resolution.Location = new System.Drawing.Point(9, 405);
            this.textBox_Resolution.Name = "textBox_Resolution";
            this.textBox_Resolution.Size = new System.Drawing.Size(137, 21);
            this.textBox_Resolution.TabIndex = 51;
            this.textBox_Resolution.Text = "800, 600";
            // 
            // button_Resize
            // 
            this.button_Resize.BackColor = System.Drawing.Color.LightGray;
            this.button_Resize.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.button_Resize.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_Resize.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_Resize.Location = new System.Drawing.Point(148, 401);
            this.button_Resize.Name = "button_Resize";
            this.button_Resize.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.button_Resize.Size = new System.Drawing.Size(68, 30);
            this.button_Resize.TabIndex = 52;
            this.button_Resize.Text = "Resize";
            this.button_Resize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_Resize.UseVisualStyleBackColor = false;
            this.button_Resize.Click += new System.EventHandler(this.button_Resize_Click);
            // 
            // checkBox_SetResolutionToDialogSize
            // 
            this.checkBox_SetResolutionToDialogSize.AutoSize = true;
            this.checkBox_SetResolutionToDialogSize.Font = new System.Drawing.Font("Times New Roman", 9.75F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBox_SetResolutionToDialogSize.ForeColor = System.Drawing.Color.White;
            this.checkBox_SetResolutionToDialogSize.Location = new System.Drawing.Point(7, 447);
            this.checkBox_SetResolutionToDialogSize.Name = "checkBox_SetResolutionToDialogSize";
            this.checkBox_SetResolutionToDialogSize.Size = new System.Drawing.Size(180, 19);
            this.checkBox_SetResolutionToDialogSize.TabIndex = 57;
            this.checkBox_SetResolutionToDialogSize.Text = "Set Resolution to dialog size";
            this.checkBox_SetResolutionToDialogSize.UseVisualStyleBackColor = true;
            this.checkBox_SetResolutionToDialogSize.CheckedChanged += new System.EventHandler(this.checkBox_SetResolutionToDialogSize_CheckedChanged);
			// 
			// GPUMainButtonsCtrl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(145)))), ((int)(((byte)(173)))));
            this.Controls.Add(this.checkBox_SetResolutionToDialogSize);
            this.Controls.Add(this.button_Resize);
            this.Controls.Add(this.textBox_Resolution);
            this.Controls.Add(this.label_info);
            this.Controls.Add(this.btn_Shadow);
            this.Controls.Add(this.btn_Falsecolor);
            this.Controls.Add(this.button_SaveSnapshot);
            this.Controls.Add(this.btn_General);
            this.Controls.Add(this.btn_Layer);
            this.Controls.Add(this.btn_Sky);
            this.Controls.Add(this.btn_Camera);
            this.Controls.Add(this.btn_Material);
            this.Controls.Add(this.btn_Tonemapper);
            this.Name = "GPUMainButtonsCtrl";
            this.Size = new System.Drawing.Size(265, 608);
            this.Controls.SetChildIndex(this.label_info2, 0);
            this.Controls.SetChildIndex(this.btn_Start, 0);
            this.Controls.SetChildIndex(this.btn_Tonemapper, 0);
            this.Controls.SetChildIndex(this.btn_Material, 0);
            this.Controls.SetChildIndex(this.btn_Camera, 0);
            this.Controls.SetChildIndex(this.btn_Sky, 0);
            this.Controls.SetChildIndex(this.btn_Layer, 0);
            this.Controls.SetChildIndex(this.btn_General, 0);
            this.Controls.SetChildIndex(this.button_SaveSnapshot, 0);
            this.Controls.SetChildIndex(this.btn_Falsecolor, 0);
            this.Controls.SetChildIndex(this.btn_Shadow, 0);
            this.Controls.SetChildIndex(this.label_info, 0);
            this.Controls.SetChildIndex(this.textBox_Resolution, 0);
            this.Controls.SetChildIndex(this.button_Resize, 0);
            this.Controls.SetChildIndex(this.checkBox_SetResolutionToDialogSize, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Button btn_Tonemapper;
		private System.Windows.Forms.Button btn_Material;
		private System.Windows.Forms.Button btn_Camera;
		private System.Windows.Forms.Button btn_Sky;
		private System.Windows.Forms.Button btn_Layer;
		private System.Windows.Forms.Button btn_General;
		private System.Windows.Forms.Button button_SaveSnapshot;
        private System.Windows.Forms.Button btn_Falsecolor;
        private System.Windows.Forms.Button btn_Shadow;
        private System.Windows.Forms.Label label_info;
		private System.Windows.Forms.TextBox textBox_Resolution;
		private System.Windows.Forms.Button button_Resize;
		private System.Windows.Forms.CheckBox checkBox_SetResolutionToDialogSize;
	}
}

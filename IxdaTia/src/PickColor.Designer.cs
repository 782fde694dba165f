namespace IxdaTia
{
    partial class PickColor
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ExistingColorValue = new System.Windows.Forms.TextBox();
            this.Label1 = new System.Windows.Forms.Label();
            this.button_PickColor = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // ExistingColorValue
            // 
            this.ExistingColorValue.Location = new System.Drawing.Point(104, 30);
            this.ExistingColorValue.Name = "ExistingColorValue";
            this.ExistingColorValue.Size = new System.Drawing.Size(30, 20);
            this.ExistingColorValue.TabIndex = 5;
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new System.Drawing.Point(40, 34);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(57, 13);
            this.Label1.TabIndex = 4;
            this.Label1.Text = "EXISTING";
            // 
            // button_PickColor
            // 
            this.button_PickColor.Location = new System.Drawing.Point(140, 30);
            this.button_PickColor.Name = "button_PickColor";
            this.button_PickColor.Size = new System.Drawing.Size(68, 20);
            this.button_PickColor.TabIndex = 3;
            this.button_PickColor.Text = "Pick";
            this.button_PickColor.UseVisualStyleBackColor = true;
            this.button_PickColor.Click += new System.EventHandler(this.button_PickColor_Click);
            // 
            // PickColor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.ExistingColorValue);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.button_PickColor);
            this.Name = "Form2";
            this.Text = "Color Picker";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal System.Windows.Forms.TextBox ExistingColorValue;
        internal System.Windows.Forms.Label Label1;
        internal System.Windows.Forms.Button button_PickColor;
    }
}

/*
 * Lets the user pick an angle by dragging around the control's center with the left mouse button.
 * MouseMove turns the pointer position into Angle, measured clockwise from the top, snaps it to a
 * quarter turn when close, raises SliderEvents with a shifted value and invalidates. Paint then
 * draws an arc of Angle degrees starting at the top, with the rounded number. The font and pen are
 * created once in the constructor and released in Dispose.
 */
using DrasaVan.Notification;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZENVELOR.Controls
{
    public class RadialSlider : UserControl
    {
        public DrasaVan.Notification.Events SliderEvents;
        DrasaVan.Notification.JobArgs args;

        /// <summary>
        /// Snap window in degrees: an angle within 10 of 0, 90, 180 or 270 jumps to that value.
        /// </summary>
        double tol = 10;
        Font font;
        Pen pen;
        float Angle;
        private System.ComponentModel.IContainer components = null;

        public RadialSlider()
        {
            InitializeComponent();
            SliderEvents = new DrasaVan.Notification.Events();
            args = new DrasaVan.Notification.JobArgs();
            font = new System.Drawing.Font("arial", 10, System.Drawing.FontStyle.Bold);
            pen = new System.Drawing.Pen(System.Drawing.Color.AliceBlue, 5);
            pen.EndCap = System.Drawing.Drawing2D.LineCap.RoundAnchor;
        }

        ~RadialSlider()
        {
            font.Dispose();
            pen.Dispose();
        }

        private void RadialSlider_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            float cx = this.ClientSize.Width / 2.0f;
            float cy = this.ClientSize.Height / 2.0f;
            // Radius comes from the width alone, as 80% of half of it; a 279-wide control gets
            // about 111.6.
            float r = 0.80f * cx;


            // Start angle -90 is the top, and GDI+ sweeps clockwise, so Angle 90 draws the
            // top-right quarter.
            e.Graphics.DrawArc(pen, cx - r, cy - r, 2 * r, 2 * r, -90, Angle);

            string sAngle = String.Format("{0:F0}°", Angle);
            e.Graphics.DrawString(sAngle, font, System.Drawing.Brushes.White, cx - 15, cy - 10);
        }

        private void RadialSlider_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                float cx = this.ClientSize.Width / 2.0f;
                float cy = this.ClientSize.Height / 2.0f;
                float dx = e.X - cx;
                float dy = e.Y - cy;

                // Atan2 with x first measures from the downward axis, and 57.3 approximates
                // degrees per radian. Pointer straight right: Atan2(dx, 0) is about 1.571, giving
                // 180 - 90.01 = 89.99, which snaps to 90. Straight up gives about -0.01, wrapped
                // to 359.99 and snapped to 0.
                Angle = (float)(180 - 57.3 * Math.Atan2(dx, dy));

                if (Angle < 0)
                    Angle += 360;
                if (Angle > 360)
                    Angle -= 360;

                if (Math.Abs(Angle) < tol || Math.Abs(360 - Angle) < tol)
                    Angle = 0;
                if (Math.Abs(90 - Angle) < tol)
                    Angle = 90;
                if (Math.Abs(180 - Angle) < tol)
                    Angle = 180;
                if (Math.Abs(270 - Angle) < tol)
                    Angle = 270;

                // The reported value is Angle plus 90, wrapped below 360: Angle 300 sends 30, and
                // Angle 90 sends 180.
                float delta = Angle + 90f;

                if (delta >= 360)
                {
                    delta -= 360;
                }

                args.Data = delta;
                this.SliderEvents.OnNotify(this, this.args);


                this.Invalidate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                font.Dispose();
                pen.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // RadialSlider
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "RadialSlider";
            this.Size = new System.Drawing.Size(279, 256);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.RadialSlider_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.RadialSlider_MouseMove);
            this.ResumeLayout(false);
        }
    }
}

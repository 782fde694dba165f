/*
 * Builds a new WinForms dialog for each call: a wrapped message label above a right-aligned row of
 * one or two buttons, sized to fit its content. Every public method goes through ShowDialog, which
 * centres the box on screen or places it just inside an owner window and returns whether the
 * Yes-result button was pressed.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZENVELOR.WPFControls.View
{
    /// <summary>
    /// The product's message box: a caption, a message and up to two buttons with their own
    /// texts. ShowYesNo is true when the first button is chosen.
    /// </summary>
    public static class SELLARIOMessageBox
    {
        public static void Show(string caption, string message)
        {
            // With noText null only one button exists, so the result carries no choice and is
            // dropped.
            ShowDialog(null, caption, message, MessageBoxIcon.None, "OK", null);
        }

        public static void ShowError(string caption, string message)
        {
            ShowDialog(null, caption, message, MessageBoxIcon.Error, "OK", null);
        }

        public static void ShowWarning(string caption, string message)
        {
            ShowDialog(null, caption, message, MessageBoxIcon.Warning, "OK", null);
        }

        public static bool ShowYesNo(string caption, string message, string yesText = "Yes", string noText = "No")
        {
            return ShowDialog(null, caption, message, MessageBoxIcon.Question, yesText, noText);
        }

        /// <summary>
        /// owner (a WPF window) only places the box in front of it.
        /// </summary>
        public static bool ShowYesNo(System.Windows.Window owner, string caption, string message, string yesText, string noText)
        {
            return ShowDialog(owner, caption, message, MessageBoxIcon.Question, yesText, noText);
        }

        private static bool ShowDialog(object owner, string caption, string message, MessageBoxIcon icon, string yesText, string noText)
        {
            using (var form = new Form())
            {
                form.Text = caption;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MinimizeBox = form.MaximizeBox = form.ShowInTaskbar = false;
                form.AutoSize = true;
                form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                form.Padding = new Padding(10);
                if (owner != null)
                {
                    form.StartPosition = FormStartPosition.Manual;
                    form.Location = OwnerCorner(owner);
                }
                else
                {
                    form.StartPosition = FormStartPosition.CenterScreen;
                }

                var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
                // Width is capped at 500 pixels so long text wraps; a height of 0 leaves the
                // height unbounded.
                layout.Controls.Add(new Label { Text = message, AutoSize = true, MaximumSize = new Size(500, 0), Margin = new Padding(0, 0, 0, 10) });
                // Right to left, so the first button added sits at the right edge and the second
                // to its left.
                var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Anchor = AnchorStyles.Right };
                var yes = new Button { Text = yesText, AutoSize = true, DialogResult = DialogResult.Yes };
                buttons.Controls.Add(yes);
                // Enter picks the first button; Escape has a target only when a second button
                // exists.
                form.AcceptButton = yes;
                if (noText != null)
                {
                    var no = new Button { Text = noText, AutoSize = true, DialogResult = DialogResult.No };
                    buttons.Controls.Add(no);
                    form.CancelButton = no;
                }
                layout.Controls.Add(buttons);
                form.Controls.Add(layout);
                // Only error and warning boxes make a sound; question and none are silent.
                if (icon == MessageBoxIcon.Error || icon == MessageBoxIcon.Warning)
                    System.Media.SystemSounds.Exclamation.Play();
                // Closing by the title bar gives Cancel, which counts as false just like the
                // second button; the using block disposes the form afterwards.
                return form.ShowDialog() == DialogResult.Yes;
            }
        }

        // The WPF window is named only here, so ShowDialog runs where WPF is missing.
        private static Point OwnerCorner(object owner)
        {
            var window = (System.Windows.Window)owner;
            // The int casts truncate before the 40 is added: Left 100.7 and Top 50 give (140, 90).
            return new Point((int)window.Left + 40, (int)window.Top + 40);
        }
    }
}
